/*
 * Shows one player's card: a name, two multi-line stat blocks built from a CharacterModel and its
 * actorModel, a texture, and an optional host label. Show expects input[0] to be the name string,
 * input[1] the CharacterModel and input[2] a Texture, and Hide clears the labels and the texture.
 * The host label starts hidden in Awake and is turned on only through ShowAsHost.
 */
using UI;
using UniRx;
using UnityEngine;

namespace UI
{
    public class UIUserDataView : UIView
    {
        [SerializeField]
        private UIDragScrollView dragScrollView;

        private UILabel userNameLabel;
        private UILabel userData1Label;
        private UILabel userData2Label;
        private UILabel hostLabel;
        private UITexture uiTexture;

        public override void Show(params object[] input)
        {
            userNameLabel.text = (string)input[0];
            var charaModel = input[1] as CharacterModel;
            // Each stat goes on its own line under a Japanese caption, with a trailing newline
            // after the last one; the gear type is printed by its enum name.
            var str = string.Format("ギア:{0}\n防御力:{1}\nスタミナ:{2}\n攻撃力:{3}\nHP:{4}\n",
                charaModel.gearTypeEnum.ToString(),
                charaModel.defence,
                charaModel.stamina,
                charaModel.attack,
                charaModel.maxHP);
            userData1Label.text = str;

            var actorModel = charaModel.actorModel;
            str = string.Format("最大速度:{0}\n加速度:{1}\n旋回速度:{2}\n最大角度:{3}\n最小角度:{4}\n",
                actorModel.pureMeterPerSecond,
                actorModel.acceleration,
                actorModel.turningDegreePerSecond,
                actorModel.gripMaxDegree,
                actorModel.gripMinDegree);
            userData2Label.text = str;



            // The cast throws if input[2] is not a Texture; a null entry simply leaves the texture
            // empty.
            uiTexture.mainTexture = (Texture)input[2];
        }
        

        public override void Hide()
        {
            // The chained assignment sets all three labels to null in one statement.
            userNameLabel.text =userData2Label.text = userData1Label.text = null;

            uiTexture.mainTexture = null;
        }

        

        public void ShowAsHost(bool yes)
        {
            hostLabel.enabled = yes;
        }

        public void SetScrollView(UIScrollView uiscrollview)
        {
            // The drag component is assigned in the inspector and may be missing; in that case the
            // call does nothing.
            if (dragScrollView != null)
            {
                dragScrollView.scrollView = uiscrollview;
            }
        }

        private void Awake()
        {
            userData1Label = transform.Find("UserData1").GetComponent<UILabel>();
            userData2Label = transform.Find("UserData2").GetComponent<UILabel>();
            userNameLabel = transform.Find("UserName").GetComponent<UILabel>();
            Debug.Log(transform.name);
            hostLabel = this.transform.Find("Host").GetComponent<UILabel>();
            hostLabel.enabled = false;
            uiTexture = this.transform.Find("PlayerUITexture").GetComponent<UITexture>();
        }

        private void OnDestroy()
        {
        }
    }
}
