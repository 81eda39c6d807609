// Stand-in for the Unity engine: Transform (2D: a z angle only), camera, colliders, renderers and the other components.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Rotation here is a single z angle: rotation, localRotation and Rotate keep only the z part,
    /// while Unity's Transform keeps full 3D rotation.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        float angle;
        Transform up;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Transform root { get { return (object)up == null ? this : up.root; } }
        float worldAngle { get { return (object)up == null ? angle : up.worldAngle + angle; } }
        public Vector3 lossyScale { get { return (object)up == null ? localScale : Vector3.Scale(up.lossyScale, localScale); } }

        public Transform parent
        {
            get { return up; }
            set { SetParent(value, true); }
        }

        public Vector3 position
        {
            get { return (object)up == null ? localPosition : up.TransformPoint(localPosition); }
            set { localPosition = (object)up == null ? value : up.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return Quaternion.Euler(0, 0, worldAngle); }
            set { angle = value.eulerAngles.z - ((object)up == null ? 0 : up.worldAngle); }
        }

        public Quaternion localRotation
        {
            get { return Quaternion.Euler(0, 0, angle); }
            set { angle = value.eulerAngles.z; }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            float a = worldAngle;
            if ((object)up != null)
            {
                up.children.Remove(this);
            }
            up = p;
            if ((object)p != null)
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = Quaternion.Euler(0, 0, a);
                localScale = Divide(scale, (object)p == null ? Vector3.one : p.lossyScale);
            }
        }

        internal void TakeOver(Transform old)
        {
            localPosition = old.localPosition;
            localScale = old.localScale;
            angle = old.angle;
            up = old.up;
            children = old.children;
            foreach (Transform child in children)
            {
                child.up = this;
            }
            if ((object)up != null)
            {
                up.children[up.children.IndexOf(old)] = this;
            }
            old.destroyed = true;
        }

        /// <summary>
        /// Matches direct children by exact name only; Unity's Find also accepts a slash-separated
        /// path to a deeper child.
        /// </summary>
        public Transform Find(string n) { return children.Find(c => c.name == n); }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
        public Vector3 TransformPoint(Vector3 p) { return position + Quaternion.Euler(0, 0, worldAngle) * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p) { return Divide(Quaternion.Euler(0, 0, -worldAngle) * (p - position), lossyScale); }
        public void Rotate(Vector3 eulers) { angle += eulers.z; }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }
    }

    public class RectTransform : Transform
    {
        public Rect rect;
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
        public float orthographicSize = 5;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in PlayerLoop.objects)
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c && c.enabled && go.tag == "MainCamera" && go.InScene && go.activeInHierarchy)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Assumes an orthographic, unrotated camera; Unity uses the camera's actual projection and
        /// rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float k = 2 * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - Screen.height / 2f) * k, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float k = Screen.height / (2 * orthographicSize);
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) * k + Screen.width / 2f, (p.y - c.y) * k + Screen.height / 2f, p.z - c.z);
        }

        public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y)), Vector3.forward); }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }

        /// <summary>
        /// Tests only BoxColliders whose bounds contain the ray origin, ignoring the direction;
        /// Unity traces along the direction and does not report a collider the origin starts
        /// inside.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            foreach (GameObject go in PlayerLoop.objects)
            {
                foreach (BoxCollider c in go.InScene && go.activeInHierarchy ? go.GetComponents<BoxCollider>() : new BoxCollider[0])
                {
                    Bounds b = c.bounds;
                    float distance = b.min.z - ray.origin.z;
                    if (c.enabled && b.Contains(ray.origin) && distance <= maxDistance && (hitInfo.collider == null || distance <= hitInfo.distance))
                    {
                        hitInfo.collider = c;
                        hitInfo.distance = distance;
                    }
                }
            }
            return hitInfo.collider != null;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;

        public Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
    }

    public class BoxCollider2D : Behaviour
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        public Bounds bounds { get { return new Bounds(transform.TransformPoint(offset), Vector3.Scale(size, transform.lossyScale)); } }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;

        /// <summary>
        /// A unit box scaled by the transform, unlike Unity, where bounds enclose the drawn
        /// geometry.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(new Vector3(1, 1, 0), transform.lossyScale)); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Sprite : Object
    {
        public static Sprite CreateBlank(string name)
        {
            Sprite sprite = new Sprite();
            sprite.name = name;
            return sprite;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public bool playOnAwake = true;

        /// <summary>
        /// Plays nothing in this stub, as with ParticleSystem.Play and Animator.SetBool below; in
        /// Unity these play the sound, start the particles and set the animator parameter.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
    }

    public class Animator : Behaviour
    {
        public void SetBool(string name, bool value) { }
    }

    public class Canvas : Behaviour
    {
    }
}
