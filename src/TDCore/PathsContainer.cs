/*
 * Keeps a group of routes as the child objects of one game object and registers the group in a
 * static dictionary under that object's name for as long as it exists. The indexer, Count, the
 * enumerator and GetNearestPath all read the live child list, so adding, removing or reordering
 * children changes what they return at once. Each child is expected to carry a Path component,
 * which these members fetch on every access.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TDCore 
{
    /// <summary>
    /// Path container.
    /// </summary>
    [AddComponentMenu("TDCore/PathsConatiner")]
    public class PathsContainer : MonoBehaviour, IEnumerable<Path>
    {
        /// <summary>
        /// Enumerator for the <see cref="Path"/> container.
        /// </summary>
        public class Enumerator: IEnumerator<Path> {
            /// <summary>
            /// Current transform reference.
            /// </summary>
            Transform transform;

            /// <summary>
            /// The current position in the container.
            /// </summary>
            int currentChild = -1;

            /// <summary>
            /// Initializes a new instance of the <see cref="PathsContainer.Enumerator"/> class.
            /// </summary>
            /// <param name="container">Container.</param>
            public Enumerator(PathsContainer container) {
                // Only the container's transform is kept, so the enumerator sees later changes to
                // its children.
                this.transform = container.transform;
            }

            /// <summary>
            /// Gets the current element.
            /// </summary>
            /// <value>The current.</value>
            public Path Current {
                get {
                    // Valid only after MoveNext has returned true; it returns null for a child
                    // that has no Path component.
                    return transform.GetChild(currentChild).GetComponent<Path>();
                }
            }

            /// <summary>
            /// Gets the current element.
            /// </summary>
            /// <value>The current.</value>
            object IEnumerator.Current {
                get {
                    return Current;
                }
            }

            /// <summary>
            /// Advances the enumerator to the next element of the collection.
            /// </summary>
            /// <returns><c>true</c>, if the enumerator was successfully advanced to the next element, <c>false</c> if
            /// the enumerator has passed the end of the collection.</returns>
            public bool MoveNext() {
                // The pre-increment moves the start value of -1 onto 0, so with 3 children it
                // returns true for 0, 1 and 2 and false when it reaches 3.
                return (++currentChild < transform.childCount);
            }

            /// <summary>
            /// Sets the enumerator to its initial position, which is before the first element in the collection.
            /// </summary>
            public void Reset() {
                // Going back to -1 makes the next MoveNext land on the first child again.
                currentChild = -1;
            }

            /// <summary>
            /// Releases all resource used by this <see cref="PathsContainer.Enumerator"/> object.
            /// </summary>
            public void Dispose() {
                
            }
        }

        /// <summary>
        /// Instances.
        /// </summary>
        static Dictionary<string, PathsContainer> instances = new Dictionary<string, PathsContainer>();

        /// <summary>
        /// Gets the instances.
        /// </summary>
        /// <value>The instances.</value>
        public static Dictionary<string, PathsContainer> Instances {
            get {
                return instances;
            }
        }

        /// <summary>
        /// Gets the path at the given index.
        /// </summary>
        /// <param name="index">Index.</param>
        public Path this[int index] {
            get {
                // The index counts children in hierarchy order, the same order the enumerator
                // uses.
                return transform.GetChild(index).GetComponent<Path>();
            }
        }

        /// <summary>
        /// Gets the number of paths in this container.
        /// </summary>
        /// <value>The count.</value>
        public int Count {
            get {
                // This counts every child, including any child without a Path component.
                return transform.childCount;
            }
        }

        /// <summary>
        /// Awake this instance.
        /// </summary>
        void Awake() {
            // The key is the game object's name, so a second container with the same name replaces
            // the first entry.
            instances[name] = this;
        }

        /// <summary>
        /// Removes this instance from the registry when destroyed.
        /// </summary>
        void OnDestroy() {
            // Removal uses the name again, so lookups by that name stop finding this container
            // once it is destroyed; a newer container registered under the name stays.
            PathsContainer instance;
            if (instances.TryGetValue(name, out instance) && instance == this)
                instances.Remove(name);
        }

        /// <summary>
        /// Finds the nearest path.
        /// </summary>
        /// <returns>The nearest path.</returns>
        /// <param name="position">Position.</param>
        public Path GetNearestPath(Vector3 position) {
            Path nearestPath = null;
            // Starting at float.MaxValue lets the first path's distance always win, and with no
            // children the method returns null.
            float distance = float.MaxValue;

            for (int i = 0; i < transform.childCount; i++) {
                Path path = transform.GetChild(i).GetComponent<Path>();
                float d = path.GetDistance(position);
                // The strict less-than keeps the earlier child on ties: with distances 4, 2 and 2,
                // the child at index 1 is returned.
                if (d < distance) {
                    distance = d;
                    nearestPath = path;
                }
            }

            return nearestPath;
        }

        /// <summary>
        /// Gets enumerator.
        /// </summary>
        /// <returns>Enumerator.</returns>
        public IEnumerator<Path> GetEnumerator() {
            // Each call makes a fresh enumerator at -1, so every foreach starts from the first
            // child.
            return new Enumerator(this);
        }

        /// <summary>
        /// Gets enumerator.
        /// </summary>
        /// <returns>Enumerator.</returns>
        IEnumerator IEnumerable.GetEnumerator() {
            return new Enumerator(this);
        }
    }
}
