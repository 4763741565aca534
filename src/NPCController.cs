/*
 * Runs one NPC to be rescued. Start gives the free and locked slots the same random display, and
 * Update measures the cat's distance every frame. Within 1.5 on both axes, the NPC plays its free
 * animation and cloud particles, sinks and is destroyed; it reports the rescue when SendMessage is
 * set. Within 1.5 on x alone, it clones the NPC template 20 units ahead, at most once per NPC.
 */
using UnityEngine;
using Bone2D;
using Spine.Unity;
using DG.Tweening;
using System;

public class NPCController : MonoBehaviour
{
    private RunController runController;
    private Armature NpcArm;
    private SkeletonAnimation CatArm;
    private ParticleSystem CloudParticle;
    private Slot freeSlot, lockSlot;
    private Transform NPCGroup;
    private Transform NPCTemplate;
    public bool SendMessage = true;

    /// <summary>
    /// isFinish stops all distance checks after the rescue; createNewNPC allows one spawned
    /// successor.
    /// </summary>
    private float distanceX = 1.5f, distanceY = 1.5f; private bool isFinish, createNewNPC = true;
    // Start is called before the first frame update
    void Start()
    {
        NpcArm = transform.GetComponentInChildren<Armature>();
        runController = RunController.Instance;
        CatArm = runController.CatArm;
        CloudParticle = transform.Find("cloud").GetComponent<ParticleSystem>();
        freeSlot = transform.Find("npc/slots/npcfree").GetComponent<Slot>();
        lockSlot = transform.Find("npc/slots/npclock").GetComponent<Slot>();
        NPCGroup = runController.transform.Find("NPCGroup");
        NPCTemplate = NPCGroup.Find("NPC");

        RandomNpc();
    }

    // Update is called once per frame
    void Update()
    {
        if (isFinish)
        {
            return;
        }

        float _distanceX = CatArm.transform.parent.position.x - transform.position.x;
        float _distanceY = CatArm.transform.parent.position.y - transform.position.y;
        if (Math.Abs(_distanceX) < distanceX && Math.Abs(_distanceY) < distanceY)
        {
            isFinish = true;
            AudioManager.Instance.PlaySoundEffect("bubble_break", 1f);
            SaveFinish();
        }

        if(Math.Abs(_distanceX) < distanceX && createNewNPC)
        {
            CreateNewNPC();
        }
    }

    private void RandomNpc()
    {
        // Random.Range with ints excludes the upper bound, so the index is a valid child of
        // lockSlot. freeSlot gets the same index, so both states show the same NPC.
        int index = UnityEngine.Random.Range(0, lockSlot.transform.childCount);
        lockSlot.displayIndex = index;
        freeSlot.displayIndex = index;
    }

    private void SaveFinish()
    {
        CloudParticle.Play();
        NpcArm.PlayAnimation("free");

        // The transform's own tweens and the DOTweenAnimation's are killed so they can't fight the
        // sink, which starts after 1.5 s and takes 5 s to reach local y -15.
        transform.DOKill();
        transform.GetComponent<DOTweenAnimation>().DOKill();
        transform.DOLocalMoveY(-15f, 5f).SetDelay(1.5f).OnComplete(() =>
        {
            Destroy(gameObject);            
        });
        if(SendMessage)
        {
            runController.SaveSuccess();
        }
    }

    public void CreateNewNPC()
    {
        createNewNPC = false;
        Transform tsfNPC = Instantiate(NPCTemplate, NPCGroup);
        tsfNPC.localPosition = new Vector3(transform.localPosition.x + 20, 0.5f, 0);
        tsfNPC.gameObject.SetActive(true);
        tsfNPC.GetComponent<NPCController>().SendMessage = true;
    }
}
