// Stand-in for AndroidX Lifecycle: ViewModel, ViewModelProvider (one instance per owner and class, kept in the
// owner's store) and LiveData (SetValue runs active observers at once, PostValue on the main loop).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace AndroidX.Lifecycle
{
    public abstract class ViewModel : Java.Lang.Object
    {
        protected virtual void OnCleared() { }

        internal void Clear() => OnCleared();
    }

    public interface IViewModelStoreOwner : IJavaObject
    {
        ViewModelStore ViewModelStore { get; }
    }

    public sealed class ViewModelStore : Java.Lang.Object
    {
        internal readonly Dictionary<Type, ViewModel> Models = new();

        public void Clear()
        {
            foreach (var model in Models.Values)
            {
                model.Clear();
            }
            Models.Clear();
        }
    }

    public class ViewModelProvider : Java.Lang.Object
    {
        private readonly ViewModelStore store;

        public ViewModelProvider(IViewModelStoreOwner owner) { store = owner.ViewModelStore; }

        public ViewModel Get(Java.Lang.Class modelClass)
        {
            if (!store.Models.TryGetValue(modelClass.Type, out var model))
            {
                // Non-public parameterless constructors are accepted here. AndroidX's default
                // factory cannot create a ViewModel without a public one.
                model = (ViewModel)Activator.CreateInstance(modelClass.Type, true);
                store.Models[modelClass.Type] = model;
            }
            return model;
        }
    }

    public interface IObserver : IJavaObject
    {
        void OnChanged(Java.Lang.Object p0);
    }

    public abstract class LiveData : Java.Lang.Object
    {
        private sealed class Binding
        {
            public IObserver Observer;
            public LifecycleRegistry Lifecycle;
            public Action<Lifecycle.State> OnChange;
            public int Version = -1;
        }

        private readonly List<Binding> bindings = new();
        private Java.Lang.Object value;
        private int version = -1;

        public virtual Java.Lang.Object Value => value;

        public virtual void Observe(ILifecycleOwner owner, IObserver observer)
        {
            // Only an owner whose Lifecycle is a LifecycleRegistry is observed here. AndroidX
            // accepts any Lifecycle and throws when Observe is called off the main thread.
            if (owner.Lifecycle is not LifecycleRegistry lifecycle || lifecycle.CurrentState == Lifecycle.State.Destroyed)
            {
                return;
            }
            var binding = new Binding { Observer = observer, Lifecycle = lifecycle };
            binding.OnChange = state =>
            {
                if (state == Lifecycle.State.Destroyed)
                {
                    RemoveObserver(observer);
                }
                else
                {
                    Dispatch(binding);
                }
            };
            lifecycle.Changed += binding.OnChange;
            bindings.Add(binding);
            Dispatch(binding);
        }

        public virtual void RemoveObserver(IObserver observer)
        {
            foreach (var binding in bindings.FindAll(b => b.Observer == observer))
            {
                binding.Lifecycle.Changed -= binding.OnChange;
                bindings.Remove(binding);
            }
        }

        protected virtual void SetValue(Java.Lang.Object value)
        {
            this.value = value;
            version++;
            foreach (var binding in bindings.ToArray())
            {
                Dispatch(binding);
            }
        }

        /// <summary>
        /// Every posted value is set and dispatched in turn. AndroidX keeps only the latest value
        /// posted before the main loop runs.
        /// </summary>
        protected virtual void PostValue(Java.Lang.Object value) => StandIn.MainLoop.Post(() => SetValue(value));

        /// <summary>An observer sees each new value once, when its owner is at least started.</summary>
        private void Dispatch(Binding binding)
        {
            if (binding.Version < version && binding.Lifecycle.CurrentState.IsAtLeast(Lifecycle.State.Started) && bindings.Contains(binding))
            {
                binding.Version = version;
                binding.Observer.OnChanged(value);
            }
        }
    }

    public class MutableLiveData : LiveData
    {
        public MutableLiveData() { }

        public new void SetValue(Java.Lang.Object value) => base.SetValue(value);

        public new void PostValue(Java.Lang.Object value) => base.PostValue(value);
    }
}
