// Stands in for FalcoEngine's Prefab: a stored object that Instantiate copies, with its name, components and
// their field values.
namespace FalcoEngine
{
    public class Prefab
    {
        readonly GameObject original;

        /// <summary>The object leaves the scene and becomes the prefab's content.</summary>
        public Prefab(GameObject original)
        {
            this.original = original;
            Host.objects.Remove(original);
        }

        public GameObject Instantiate(Vector3 position, Quaternion rotation)
        {
            GameObject copy = new GameObject(original.name);
            copy.transform.position = position;
            copy.transform.localRotation = rotation;
            copy.transform.scale = original.transform.scale;
            foreach (Component component in original.components)
            {
                copy.components.Add(component.CloneFor(copy));
            }
            return copy;
        }
    }
}
