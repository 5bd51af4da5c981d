// The physics step of the plain stand-in of the Unity engine (written from the game's callers): the colliders and
// bodies that exist, one step of 3D triggers and 2D simulation per fixed step, and the messages they give.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    static class PhysicsWorld
    {
        internal static readonly List<Collider> s_Colliders = new List<Collider>();
        internal static readonly List<Collider2D> s_Colliders2D = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> s_Bodies2D = new List<Rigidbody2D>();

        // Runs once, when the first collider or body is created: from then on every fixed step is a physics step.
        static PhysicsWorld()
        {
            Engine.onFixedStep += Step;
            Engine.onSceneUnload += Forget;
        }

        internal static void Add(Collider c)
        {
            s_Colliders.Add(c);
        }

        internal static void Add(Collider2D c)
        {
            s_Colliders2D.Add(c);
        }

        internal static void Add(Rigidbody2D b)
        {
            s_Bodies2D.Add(b);
        }

        static void Step(float dt)
        {
            s_Colliders.RemoveAll(c => c.m_Destroyed);
            s_Colliders2D.RemoveAll(c => c.m_Destroyed);
            s_Bodies2D.RemoveAll(b => b.m_Destroyed);
            Physics.Step();
            Physics2D.Step(dt);
        }

        static void Forget()
        {
            Physics.Forget();
            Physics2D.Forget();
        }

        /// <summary>A component that takes part: in the scene, its object active, not destroyed.</summary>
        internal static bool Live(Component c)
        {
            return !c.m_Destroyed && c.m_GameObject != null && c.m_GameObject.m_InScene && !c.m_GameObject.m_Destroyed
                && c.m_GameObject.activeInHierarchy;
        }

        /// <summary>
        /// Sends a physics message to every script on the collider's object and on its body's object when that is another
        /// one, disabled scripts too, as Unity does. A message written as a coroutine is started as one.
        /// </summary>
        internal static void Send(GameObject colliderObject, GameObject bodyObject, string message, object arg)
        {
            SendTo(colliderObject, message, arg);
            if (bodyObject != null && bodyObject != colliderObject)
                SendTo(bodyObject, message, arg);
        }

        static void SendTo(GameObject go, string message, object arg)
        {
            if (go == null || !go.activeInHierarchy)
                return;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed || !go.activeInHierarchy)
                    continue;
                object result = Messages.Invoke(mb, message, arg);
                IEnumerator routine = result as IEnumerator;
                if (routine != null)
                    mb.StartCoroutine(routine);
            }
        }
    }
}
