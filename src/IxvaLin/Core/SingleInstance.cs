/*
 * Holds one shared instance per subclass, built by its parameterless constructor.
 */
namespace IxvaLin.Core {
    public abstract class SingleInstance<T>  where T : SingleInstance<T>, new() {
        public static readonly T Instance = new T();
    }
}
