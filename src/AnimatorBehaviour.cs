using System;
using UnityEngine;

/// <summary>
/// Calls onExit when a state tagged "Exit" is entered. isExit stays true until the state machine is
/// entered again through its Entry node.
/// </summary>
public class AnimatorBehaviour : StateMachineBehaviour
{
    public  Action onExit;
    public bool isExit { get; private set; }

    // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsTag("Exit"))
        {
            // onExit runs before isExit is set, so a handler reading isExit still sees false.
            MiscExtention.Call(onExit);
            isExit = true;
        }
    }

    // OnStateExit is called before OnStateExit is called on any state inside this state machine
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

    }

    // OnStateMachineEnter is called when entering a state machine via its Entry Node
    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        // Reset here so the next pass through this state machine can report its exit again.
        isExit = false;
    }

    // OnStateMachineExit is called when exiting a state machine via its Exit Node
    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        Debug.LogError("OnStateMachineExit");
    }

    // OnStateMove is called before OnStateMove is called on any state inside this state machine
    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

    }

    // OnStateUpdate is called before OnStateUpdate is called on any state inside this state machine
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

    }

    // OnStateIK is called before OnStateIK is called on any state inside this state machine
    public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

    }
}
