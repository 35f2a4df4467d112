// Stand-in of the A* Pathfinding package: a straight line to the target, no graph. Written from
// what the game's scripts call; it is not the package's code.
using System;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>Each frame moves its object toward the destination at speed, stopping there.</summary>
    public class AIPath : MonoBehaviour
    {
        public float speed = 1;
        internal Vector3? destination;

        public Vector3 desiredVelocity { get; private set; }

        void Update()
        {
            Vector3 offset = destination.HasValue ? destination.Value - transform.position : default;
            float distance = offset.magnitude;
            desiredVelocity = distance > 0 ? offset * (Math.Min(speed, distance / Time.deltaTime) / distance) : default;
            transform.position += desiredVelocity * Time.deltaTime;
        }
    }

    /// <summary>Each frame hands the target's position to the AIPath on its object.</summary>
    public class AIDestinationSetter : MonoBehaviour
    {
        public Transform target;

        void Update()
        {
            if (target != null)
                GetComponent<AIPath>().destination = target.position;
        }
    }
}
