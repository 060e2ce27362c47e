// Stand-in for AndroidX Fragment: FragmentManager (of an activity or a parent fragment) and its transactions.
// Commit runs on the main loop, or at the host's next state change, or on ExecutePendingTransactions.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class FragmentManager : Java.Lang.Object
    {
        private readonly FragmentActivity activity;
        private readonly List<FragmentTransaction> pending = new();
        private readonly Stack<List<(FragmentTransaction.Op Op, Fragment Fragment)>> backStack = new();
        internal readonly List<Fragment> Added = new();

        internal FragmentManager(FragmentActivity activity) { this.activity = activity; }

        internal FragmentManager(Fragment parent) { Parent = parent; }

        internal Fragment Parent { get; }

        internal FragmentActivity Activity => activity ?? Parent?.Activity;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        /// <summary>
        /// Only added fragments are searched here, while AndroidX also finds fragments still held
        /// by the back stack.
        /// </summary>
        public Fragment FindFragmentByTag(string tag) => tag == null ? null : Added.LastOrDefault(f => f.Tag == tag);

        public Fragment FindFragmentById(int id) => Added.LastOrDefault(f => f.Id == id);

        public bool ExecutePendingTransactions()
        {
            bool any = false;
            while (pending.Count > 0)
            {
                var next = pending[0];
                pending.RemoveAt(0);
                Run(next);
                any = true;
            }
            return any;
        }

        /// <summary>Pops the last back-stack transaction (reversed); Back does it before the activity sees it.</summary>
        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            if (backStack.Count == 0)
            {
                return false;
            }
            Reverse(backStack.Pop());
            return true;
        }

        /// <summary>A dialog fragment shown with a back-stack transaction is dismissed by popping it.</summary>
        internal bool PopBackStackOf(Fragment fragment)
        {
            var entry = backStack.FirstOrDefault(e => e.Exists(o => o.Op == FragmentTransaction.Op.Add && o.Fragment == fragment));
            if (entry == null)
            {
                return false;
            }
            while (backStack.Count > 0)
            {
                var top = backStack.Pop();
                Reverse(top);
                if (top == entry)
                {
                    break;
                }
            }
            return true;
        }

        private void Reverse(List<(FragmentTransaction.Op Op, Fragment Fragment)> ops)
        {
            for (int i = ops.Count - 1; i >= 0; i--)
            {
                var (op, fragment) = ops[i];
                if (op == FragmentTransaction.Op.Add)
                {
                    Detach(fragment);
                }
                else
                {
                    Attach(fragment, fragment.Id, fragment.Tag);
                }
            }
        }

        internal void Enqueue(FragmentTransaction transaction)
        {
            pending.Add(transaction);
            StandIn.MainLoop.Post(() => ExecutePendingTransactions());
        }

        internal void Run(FragmentTransaction transaction)
        {
            pending.Remove(transaction);
            var done = new List<(FragmentTransaction.Op, Fragment)>();
            foreach (var (op, containerId, fragment, tag) in transaction.Ops)
            {
                if (op == FragmentTransaction.Op.Replace)
                {
                    foreach (var old in Added.Where(f => f.Id == containerId && f != fragment).ToArray())
                    {
                        Detach(old);
                        done.Add((FragmentTransaction.Op.Remove, old));
                    }
                }
                if (op == FragmentTransaction.Op.Remove)
                {
                    Detach(fragment);
                    done.Add((FragmentTransaction.Op.Remove, fragment));
                }
                else
                {
                    Attach(fragment, containerId, tag);
                    done.Add((FragmentTransaction.Op.Add, fragment));
                }
            }
            if (transaction.BackStack)
            {
                backStack.Push(done);
            }
        }

        private void Attach(Fragment fragment, int containerId, string tag)
        {
            // A fragment that is already added is skipped here, while AndroidX throws
            // IllegalStateException ("Fragment already added").
            if (Added.Contains(fragment))
            {
                return;
            }
            fragment.Manager = this;
            fragment.Removing = false;
            fragment.Id = containerId;
            fragment.Tag = tag ?? fragment.Tag;
            Added.Add(fragment);
            fragment.MoveTo(HostState);
        }

        /// <summary>
        /// This always takes the fragment down through OnDestroy here, while AndroidX stops at
        /// CREATED, destroying only the view, when the removal is kept on the back stack.
        /// </summary>
        private void Detach(Fragment fragment)
        {
            if (!Added.Remove(fragment))
            {
                return;
            }
            fragment.Removing = true;
            fragment.MoveTo(Fragment.Initializing);
            fragment.Manager = null;
        }

        /// <summary>The state the host lets its fragments reach.</summary>
        private int HostState
        {
            get
            {
                if (Parent != null)
                {
                    return Parent.State;
                }
                return Activity?.State switch
                {
                    Android.App.Activity.Stage.Created or Android.App.Activity.Stage.Stopped => Fragment.ViewCreated,
                    Android.App.Activity.Stage.Started or Android.App.Activity.Stage.Paused => Fragment.Started,
                    Android.App.Activity.Stage.Resumed => Fragment.Resumed,
                    _ => Fragment.Initializing,
                };
            }
        }

        /// <summary>Moves every fragment with the host (to the given state when the host is going down).</summary>
        internal void Dispatch(int? target = null)
        {
            ExecutePendingTransactions();
            int state = target ?? HostState;
            foreach (var fragment in Added.ToArray())
            {
                fragment.MoveTo(state);
            }
        }

        internal ViewGroup FindContainer(int id)
        {
            var root = Parent != null ? Parent.View : Activity?.Window.DecorView;
            return root?.FindViewById<ViewGroup>(id);
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal enum Op { Add, Replace, Remove }

        private readonly FragmentManager manager;
        private bool committed;

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        internal List<(Op Op, int ContainerId, Fragment Fragment, string Tag)> Ops { get; } = new();

        internal bool BackStack { get; private set; }

        private FragmentTransaction With(Op op, int containerId, Fragment fragment, string tag)
        {
            Ops.Add((op, containerId, fragment, tag));
            return this;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => With(Op.Add, containerViewId, fragment, null);

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => With(Op.Add, containerViewId, fragment, tag);

        public FragmentTransaction Add(Fragment fragment, string tag) => With(Op.Add, 0, fragment, tag);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => With(Op.Replace, containerViewId, fragment, null);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => With(Op.Replace, containerViewId, fragment, tag);

        public FragmentTransaction Remove(Fragment fragment) => With(Op.Remove, 0, fragment, null);

        /// <summary>
        /// The name is ignored here, while AndroidX records it so the entry can be popped by name.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name)
        {
            BackStack = true;
            return this;
        }

        public int Commit()
        {
            Check();
            manager.Enqueue(this);
            // This always returns 0 here, while AndroidX returns the back-stack entry id when
            // AddToBackStack was called and a negative number otherwise.
            return 0;
        }

        public int CommitAllowingStateLoss() => Commit();

        private void Check()
        {
            if (committed)
            {
                throw new Java.Lang.IllegalStateException("commit already called");
            }
            committed = true;
        }
    }
}
