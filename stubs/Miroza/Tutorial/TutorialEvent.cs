// Working replacement of the maker's TutorialEvent (Miroza.Tutorial): a tutorial step that waits for something and
// ends the step when it Shoots; part of the replacement of the Miroza framework, written from the game's callers.
using System;

namespace Miroza.Tutorial
{
    public class TutorialEvent
    {
        Action<TutorialEvent> m_ShootEvent;

        /// <summary>The manager running this step.</summary>
        protected TutorialManager Manager { get; private set; }

        /// <summary>Starts waiting. Overrides call the base first, then hook Shoot to what they wait for.</summary>
        public virtual void Init(TutorialManager manager, Action<TutorialEvent> shootEvent)
        {
            Manager = manager;
            m_ShootEvent = shootEvent;
        }

        /// <summary>The awaited thing happened: ends the step (once; later calls do nothing).</summary>
        public void Shoot()
        {
            Action<TutorialEvent> shootEvent = m_ShootEvent;
            m_ShootEvent = null;
            if (shootEvent != null)
                shootEvent(this);
        }

        /// <summary>The step ended or the tutorial stopped: unhook and clean up.</summary>
        public virtual void Cancel()
        {
        }
    }
}
