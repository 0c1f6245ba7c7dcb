using UnityEngine;

public class Rotate : MonoBehaviour
{
    /// <summary> 旋转速度 </summary>
    public float speed;

    /// <summary> Y轴旋转角度 </summary>
    private float yRotation = 0;

    void FixedUpdate()
    {
        // Speed is degrees per fixed step: speed 2 at 50 steps per second gives 100° per second.
        yRotation += speed;//旋转角度 :由每帧的旋转速度控制
        gameObject.transform.rotation = Quaternion.Euler(0, yRotation, 0);

    }

}
