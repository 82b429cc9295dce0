using UnityEngine;

/// <summary>
/// Shows the ground art of one eGroundType at a time: grounds[i] belongs to eGroundType i + 1.
/// </summary>
public class GroundManager : MonoBehaviour
{
    [SerializeField]
    private Ground[] grounds = null;

    private Ground currentGround;

    public void Switch(eGroundType groundType)
    {
        for (int i = 0; i < grounds.Length; i++)
        {
            bool isShown = (int)groundType == i + 1;
            grounds[i].gameObject.SetActive(isShown);
            if (isShown)
            {
                currentGround = grounds[i];
                currentGround.StartScroll();
            }
        }
    }

    public void StopScroll()
    {
        if (currentGround != null)
        {
            currentGround.StopScroll();
        }
    }
}
