using UnityEngine;

namespace IxvaLin.Core {
    /// <summary>
    /// 抽象单例基类, OnReceive是用户发送和接收消息的调度函数
    /// </summary>
    public abstract class MonoMessenger<T> : MonoBehaviour where T : MonoMessenger<T> {
        private static T _instance;

        /// <summary>
        /// 获取组件实例
        /// </summary>
        public static T Instance {
            get {
                // Unity's overloaded bool test treats a destroyed component as false, so a
                // destroyed instance is recreated on the next access.
                if (!_instance) {
                    // The host object is named after the full type name, so each closed generic
                    // type gets its own distinguishable object.
                    var obj = new GameObject(typeof (T).FullName);
                    // HideAndDontSave keeps the host out of the hierarchy and out of saved scenes,
                    // and Unity does not unload it on scene change.
                    obj.hideFlags = HideFlags.HideAndDontSave;
                    _instance = obj.AddComponent<T>();
                }

                return _instance;
            }
        }

        /// <summary>
        /// 父类OnDestroy需要调用
        /// </summary>
        protected virtual void OnDestroy() {
            // Subclasses that override OnDestroy must call this, or Instance keeps returning the
            // destroyed component instead of building a new one.
            _instance = null;
        }

        /// <summary>
        /// <para> SendMessage与OnReceive VS 事件与委托</para>
        ///
        /// <para> SendMessage是GameObject的方法, OnReceive是Monobehaviour的虚方法</para>
        /// <para> 如果使用SendMessage方式消息发送, 对象类型将会Unity中的GameObject类型,  OnReceive使得Messenger独立于Unity, 可以通过子类实现支持用户自定以的类型</para> 
        /// <para> 当消息数量非常有限时, 可以不用消息机制, 例如网络回调的函数RequestCallback对象调度都已经固定</para>
        /// <para>在使用Messenger时, 不需要订阅者都只是非常有限处理函数, 只需要一个OnReceive统一订阅所有消息, 然后又OnReceive调度消息, 
        /// 因而不需要添加和删除订阅者不需要添加和删除订阅者流程, 并且这样的调度流程也更加地清晰</para>
        /// </summary>
        protected abstract void OnReceive(string msg);
    }
}
