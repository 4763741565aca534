// Stand-in for the Bone2D animation plug-in: armatures play named animations for a set length, printed as `anim OBJECT NAME`; slots show one display child.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Bone2D
{
    public class Armature : MonoBehaviour
    {
        /// <summary>How long each animation of this armature lasts.</summary>
        public float animationLength = 1;
        public string[] animations = new string[0];

        /// <summary>done is called once the animation's length has passed.</summary>
        public void PlayAnimation(string animationName, Action done = null)
        {
            Debug.Log($"anim {name} {animationName}");
            if (done != null) StartCoroutine(Finish(done));
        }

        public void PlayAnimationByIndex(int index, Action done = null) => PlayAnimation(animations[index], done);

        IEnumerator Finish(Action done)
        {
            yield return new WaitForSeconds(animationLength);
            done();
        }
    }

    public class Slot : MonoBehaviour
    {
        public Color color = Color.white;

        /// <summary>
        /// Shows display i and hides the others; -1 hides all. The displays are the slot's children
        /// that hold no Collider2D: a tool target placed in a slot is not one of its displays.
        /// </summary>
        public int displayIndex
        {
            get => Array.FindIndex(Displays(), d => d.activeSelf);
            set
            {
                var displays = Displays();
                for (int i = 0; i < displays.Length; i++) displays[i].SetActive(i == value);
                Debug.Log($"slot {name} {value}");
            }
        }

        GameObject[] Displays()
        {
            var displays = new List<GameObject>();
            foreach (Transform child in transform) if (child.GetComponent<Collider2D>() == null) displays.Add(child.gameObject);
            return displays.ToArray();
        }
    }
}
