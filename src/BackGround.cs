/*
 * Scrolls this object sideways with the Horizontal input axis on each GameCenter MyUpdate tick,
 * but only while the player is moving.
 */
using UnityEngine;

public class BackGround : MonoBehaviour
{
    public float BackGroundMoveSpeed;
private void Start()
{
    GameCenter.instance.MyUpdate += delegate  
    {
    
    if(GameCenter.instance.Player.Moving)
    {
    transform.Translate(new Vector3(Time.deltaTime*BackGroundMoveSpeed*Input.GetAxis("Horizontal"),0));

    }
    
    };
}
}
