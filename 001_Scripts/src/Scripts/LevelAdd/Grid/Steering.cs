/*
 * Moves its transform by summing steering forces. Arrive slows it toward a target, Seek heads for
 * the target at full speed, and Wander pulls toward a random point on screen. Each Update adds the
 * forces to velocity, caps it at maxSpeed and moves by velocity once per frame without deltaTime,
 * then clears acceleration.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Animation
{
    public class Steering : MonoBehaviour
    {
        public float maxSpeed = 0.35f;
        public float maxForce = 0.002f;

        public Vector3 velocity;
        public Vector3 desiredVelocity;
        public Vector3 acceleration;

        public bool seekEnabled = true;
        public bool wanderEnabled = true;

        public Transform target;

        public bool arriveEnabled;
        public float arrivalDistance = 10;
        public float distance;
        public float distanceEpsilon = 0.01f;

        public void Update()
        {
            bool arrived = false;
            if (arriveEnabled)
            {
                // Arrive reads target.position before Seek's null fallback runs, so a target must
                // be assigned when arriveEnabled is set.
                arrived = Arrive();
            }

            if (seekEnabled && !arrived)
            {
                Seek();
            }

            if (wanderEnabled)
            {
                Wander();
            }

            velocity += acceleration;
            velocity = Vector3.ClampMagnitude(velocity, maxSpeed);

            transform.position += velocity;

            // Scaling by zero clears the accumulated forces for the next frame.
            acceleration.Scale(new Vector3(0.0f, 0.0f, 0.0f));
        }

        public void Seek()
        {
            if (target == null) target = transform;

            Vector3 targetPos = target.position;

            desiredVelocity = targetPos - transform.position;
            // When target is this transform the difference is zero and Normalize leaves it zero,
            // so Seek then only brakes the current velocity.
            desiredVelocity.Normalize();
            desiredVelocity *= maxSpeed;

            Vector3 steering = desiredVelocity - velocity;
            steering = Vector3.ClampMagnitude(steering, maxForce);

            ApplyForce(steering);
        }

        public bool Arrive()
        {
            Vector3 vectorToTarget = target.position - transform.position;
            float distance = vectorToTarget.magnitude;
            vectorToTarget.Normalize();


            Vector3 steering;
            if (distance < arrivalDistance)
            {
                if (distance < distanceEpsilon) distance = 0;
                // Speed falls linearly inside the radius: with arrivalDistance 10 and maxSpeed
                // 0.35, a distance of 5 asks for 0.175.
                float targetMagnitude = ((distance / arrivalDistance) * maxSpeed);
                vectorToTarget *= targetMagnitude;
                Debug.Log("--------------------------------");
                Debug.Log("Distance: " + distance);
                Debug.Log("magnitude: " + targetMagnitude);
            }
            else
                vectorToTarget *= maxSpeed;

            steering = vectorToTarget - velocity;
            steering = Vector3.ClampMagnitude(steering, maxForce);

            ApplyForce(steering);

            // Only the snap below distanceEpsilon makes this true, which skips Seek for that
            // frame.
            return distance == 0;
        }
        public void Wander()
        {
            float edgeDepth = Camera.main.orthographicSize * 0.1f;
            // A new point is drawn on every call, on both axes, within the orthographic
            // half-height inset by 10 percent.
            float xTarget = Random.Range(-Camera.main.orthographicSize + edgeDepth, Camera.main.orthographicSize - edgeDepth);
            float yTarget = Random.Range(-Camera.main.orthographicSize + edgeDepth, Camera.main.orthographicSize - edgeDepth);

            desiredVelocity = new Vector3(xTarget, yTarget, transform.position.z) - transform.position;
            desiredVelocity.Normalize();
            desiredVelocity *= maxSpeed;

            Vector3 steering = desiredVelocity - velocity;
            // Wander may steer five times harder than Seek or Arrive.
            steering = Vector3.ClampMagnitude(steering, maxForce * 5);

            ApplyForce(steering);
        }

        public void ApplyForce(Vector3 force)
        {
            acceleration += force;
        }
    }
}
