/*
 * Each frame, if the player is below this object's y, applies a health delta of -1000000 to the
 * player.
 */
using UnityEngine;

public class DieWall : MonoBehaviour
{
    public void JudgePlayerDie()
    {
        if (GameCenter.instance.Player.transform.position.y < transform.position.y)
        {
            GameCenter.instance.Player.myhealth.Dodelta(-1000000);
        }
    }

    private void Update()
    {
        JudgePlayerDie();
    }
}
