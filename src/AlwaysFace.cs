using UnityEngine;

public class AlwaysFace : UnityEngine.MonoBehaviour
{
    /// <summary> 目标对象 </summary>
    public GameObject Target;
    /// <summary> Y轴旋转速度 </summary>
    public float Speed;
    /// <summary> 是否只在开始的时候面对一次目标 </summary>
    public bool JustOnStart;
    /// <summary>
    /// 同步目标
    /// </summary>
    void Start()
    {
        // Unlike FixedUpdate, this does not check Target, so Target must be set before Start runs.
        Quaternion _LookRotation = Quaternion.LookRotation(Target.transform.position - this.transform.position);//得到朝向角度
        this.gameObject.transform.rotation = _LookRotation;//赋值角度
    }

    /// <summary>
    /// 同步目标
    /// </summary>
    void FixedUpdate()
    {
        if (!JustOnStart)
            if (Target != null)
            {
                Quaternion _LookRotation = Quaternion.LookRotation(Target.transform.position - this.transform.position);//得到朝向角度
                // The interpolation factor is Speed times the fixed step, so each step turns that
                // fraction of the remaining angle: Speed 5 with a 0.02 s step turns 10%.
                this.gameObject.transform.rotation = Quaternion.Lerp(this.gameObject.transform.rotation, _LookRotation, Speed * Time.deltaTime);//赋值角度
            }
    }

}
