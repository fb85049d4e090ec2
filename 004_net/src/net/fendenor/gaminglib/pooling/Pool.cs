/*
 * Keeps reusable objects of type T in a stack of free instances and a set of handed-out ones, with
 * every operation under one lock. GetInstance reuses a free instance first. If none is free, it
 * calls the generator until Size instances exist, then makes untracked extras if Expandable, and
 * otherwise returns null.
 */
using System.Collections.Generic;

namespace net.fendenor.gaminglib.pooling {

    public class Pool<T> : IPool<T> where T : class, IPoolable {

        public delegate T ObjectGenerator();

        private Stack<T> instancesAvailable;

        private HashSet<T> instancesInUse;

        private ObjectGenerator generator;

        private object sync = new object();


        public Pool(int size, ObjectGenerator generator, bool expandable = false) {
            instancesAvailable = new Stack<T>();
            instancesInUse = new HashSet<T>();
            InstanceCount = 0;
            this.generator = generator;
            Size = size;
            Expandable = expandable;
        }

        public int Size { get; set; }

        public int InstanceCount { get; private set; }

        public bool Expandable { get; private set; }

        public T GetInstance() {
            lock (sync) {
                if (instancesAvailable.Count > 0) {
                    var value = instancesAvailable.Pop();
                    instancesInUse.Add(value);
                    return value;
                }
                // Size minus InstanceCount is the number still allowed to be created; for example,
                // Size 3 with 3 already made gives 0, so creation stops here.
                if (Size - InstanceCount > 0) {
                    var v = generator();
                    InstanceCount++;
                    instancesInUse.Add(v);
                    return v;
                }
                if (Expandable) {
                    // Extras are neither counted nor added to instancesInUse, so ReturnInstance
                    // ignores them and they never join the pool.
                    return generator();
                }
                return null;
            }
        }

        public void ReturnInstance(T value) {
            bool contains;
            ReturnInstance(value, out contains);
        }

        public void ReturnInstance(T value, out bool contains) {
            lock (sync) {
                // Only instances this pool handed out are restored and stacked; any other value,
                // or a duplicate return, leaves contains false.
                if (instancesInUse.Contains(value)) {
                    value.Restore();
                    instancesInUse.Remove(value);
                    instancesAvailable.Push(value);
                    contains = true;
                }
                else {
                    contains = false;
                }
            }
        }

        public void Clean() {
            lock (sync) {
                instancesAvailable.Clear();
                instancesInUse = new HashSet<T>();
                InstanceCount = 0;
            }
        }
    }
}
