// Stand-in for the Unity engine (UnityEngine): the camera's rays through the pointer and the
// colliders they hit. Nothing is drawn.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in EngineLoop.AllSceneObjects(typeof(Camera)))
                {
                    Camera cam = (Camera)o;
                    if (cam.enabled && cam.CompareTag("MainCamera"))
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Aspect here is read-only and always screen width over screen height, whereas Unity's is
        /// settable and follows the camera's viewport.
        /// </summary>
        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        private float HalfHeightAt(float distance)
        {
            return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float nx = (position.x / Screen.width) * 2f - 1f;
            float ny = (position.y / Screen.height) * 2f - 1f;
            Transform t = transform;
            if (orthographic)
            {
                Vector3 origin = t.position + t.right * (nx * orthographicSize * aspect) + t.up * (ny * orthographicSize);
                return new Ray(origin, t.forward);
            }
            float h = HalfHeightAt(1f);
            Vector3 dir = t.forward + t.right * (nx * h * aspect) + t.up * (ny * h);
            // The perspective ray here starts at the camera's position, whereas Unity starts it on
            // the near clip plane.
            return new Ray(t.position, dir.normalized);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float h = orthographic ? orthographicSize : HalfHeightAt(Mathf.Max(local.z, 0.0001f));
            float nx = local.x / (h * aspect);
            float ny = local.y / h;
            return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, local.z);
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        internal virtual bool Raycast(Ray ray, out float distance)
        {
            distance = 0f;
            return false;
        }
    }

    /// <summary>A box in the object's local space.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool Raycast(Ray ray, out float distance)
        {
            distance = 0f;
            Transform t = transform;
            Vector3 origin = t.InverseTransformPoint(ray.origin) - center;
            Vector3 scale = t.lossyScale;
            Vector3 dirLocal = Quaternion.Inverse(t.rotation) * ray.direction;
            Vector3 dir = new Vector3(Div(dirLocal.x, scale.x), Div(dirLocal.y, scale.y), Div(dirLocal.z, scale.z));
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = origin[axis];
                float d = dir[axis];
                float half = size[axis] * 0.5f;
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < -half || o > half)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-half - o) / d;
                float t2 = (half - o) / d;
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
            }
            if (tMax < Mathf.Max(tMin, 0f))
            {
                return false;
            }
            // A ray that starts inside a box hits it at distance 0 here, whereas Unity's raycasts
            // do not report colliders that the ray starts inside.
            distance = Mathf.Max(tMin, 0f);
            return true;
        }

        private static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity);
        }

        /// <summary>The nearest enabled collider of an active object on the ray.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            bool found = false;
            foreach (Object o in EngineLoop.AllSceneObjects(typeof(Collider)))
            {
                Collider c = (Collider)o;
                float distance;
                if (c.enabled && c.Raycast(ray, out distance) && distance <= best)
                {
                    best = distance;
                    found = true;
                    hitInfo = new RaycastHit { collider = c, distance = distance, point = ray.GetPoint(distance) };
                }
            }
            return found;
        }
    }
}
