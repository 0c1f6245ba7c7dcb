/*
 * Destroys its own GameObject once timer, reduced each frame by elapsed time, reaches zero.
 */
using UnityEngine;

public class Effect : MonoBehaviour
{
    public float timer = 1.3f;

    void Start()
    {
        
    }

    void Update()
    {
        if(timer > 0)
        {
            timer -= Time.deltaTime;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
}
