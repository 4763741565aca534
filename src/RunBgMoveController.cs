/*
 * Keeps a background tile near the cat by moving it 72.4 units whenever the cat is more than 41.9
 * units past it on x. Example: with the tile at 0 and the cat at 42, the tile moves to 72.4,
 * leaving the cat 30.4 behind it. At most one move happens per frame.
 */
using UnityEngine;
using Spine.Unity;

public class RunBgMoveController : MonoBehaviour
{
    private RunController runController;
    private SkeletonAnimation CatArm;
    private float moveDistance = 72.4f;
    // Start is called before the first frame update
    void Start()
    {
        runController = RunController.Instance;
        CatArm = runController.CatArm;
    }

    // Update is called once per frame
    void Update()
    {        
        float distance = CatArm.transform.parent.position.x - transform.position.x;
        if (distance > 41.9f)
        {            
            transform.position = new Vector3(transform.position.x + moveDistance, transform.position.y, transform.position.z);            
        }
        else if(distance < -41.9f)
        {            
            transform.position = new Vector3(transform.position.x - moveDistance, transform.position.y, transform.position.z);            
        }
    }
}
