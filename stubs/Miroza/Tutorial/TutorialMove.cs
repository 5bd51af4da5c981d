// Working replacement of the maker's TutorialMove (Miroza.Tutorial): a component on a tutorial finger that calls its
// event's per-frame work and Shoots the event once canShoot is set; part of the replacement of the Miroza framework,
// written from the game's callers.
using System;
using UnityEngine;

namespace Miroza.Tutorial
{
    public class TutorialMove : MonoBehaviour
    {
        /// <summary>The event this finger belongs to: it is shot when canShoot becomes true.</summary>
        [NonSerialized]
        public TutorialEvent Event;
        /// <summary>Called every frame while the component lives.</summary>
        [NonSerialized]
        public Action LoopCallBack;
        /// <summary>Set by the event when the player did what the finger shows.</summary>
        [NonSerialized]
        public bool canShoot;

        void Update()
        {
            if (LoopCallBack != null)
                LoopCallBack();
            if (canShoot)
            {
                canShoot = false;
                if (Event != null)
                    Event.Shoot();
            }
        }
    }
}
