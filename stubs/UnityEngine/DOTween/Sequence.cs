// Stand-in for DOTween's Sequence: tweens and callbacks on a shared timeline (plain stand-in of the Unity engine, written from the game's callers).
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        class Item
        {
            public float time;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        readonly List<Item> m_Items = new List<Item>();
        float m_LastAppendTime;

        internal Sequence()
        {
        }

        /// <summary>Adds the tween after everything already in the sequence.</summary>
        public Sequence Append(Tween t)
        {
            m_LastAppendTime = m_Duration;
            return Insert(m_Duration, t);
        }

        /// <summary>Adds the tween at the start of the last appended one.</summary>
        public Sequence Join(Tween t)
        {
            return Insert(m_LastAppendTime, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            if (!Adopt(t))
                return this;
            m_Items.Add(new Item { time = atPosition, tween = t });
            m_Duration = UnityEngine.Mathf.Max(m_Duration, atPosition + t.FullDuration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            m_Duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            return InsertCallback(m_Duration, callback);
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            if (callback == null)
                return this;
            m_Items.Add(new Item { time = atPosition, callback = callback });
            m_Duration = UnityEngine.Mathf.Max(m_Duration, atPosition);
            return this;
        }

        // A tween that joins a sequence leaves the manager: the sequence moves it from now on.
        bool Adopt(Tween t)
        {
            if (t == null || t == this || !t.m_Active || t.m_Parent != null || m_Started)
                return false;
            TweenManager.Remove(t);
            t.m_Parent = this;
            t.m_Playing = true;
            if (t.m_Loops < 0)
                t.m_Loops = 1;
            return true;
        }

        internal override void Apply(float position, int loop, bool forward)
        {
            if (forward)
            {
                foreach (Item item in m_Items.ToArray())
                {
                    if (!m_Active)
                        return;
                    if (item.tween != null)
                        item.tween.GotoInSequence(position - item.time, true);
                    else if (!item.fired && item.time <= position + Epsilon)
                    {
                        item.fired = true;
                        Call(item.callback);
                    }
                }
            }
            else
            {
                for (int i = m_Items.Count - 1; i >= 0; i--)
                {
                    if (!m_Active)
                        return;
                    if (m_Items[i].tween != null)
                        m_Items[i].tween.GotoInSequence(position - m_Items[i].time, false);
                }
            }
        }

        internal override void OnNewLoop(bool forward)
        {
            foreach (Item item in m_Items)
                item.fired = false;
            if (!forward)
                return;
            for (int i = m_Items.Count - 1; i >= 0; i--)
            {
                if (m_Items[i].tween != null)
                    m_Items[i].tween.GotoInSequence(float.NegativeInfinity, false);
            }
        }

        internal override void OnKilled()
        {
            foreach (Item item in m_Items)
            {
                if (item.tween != null && item.tween.m_Active)
                {
                    item.tween.m_Active = false;
                    item.tween.m_Playing = false;
                    item.tween.OnKilled();
                }
            }
        }
    }
}
