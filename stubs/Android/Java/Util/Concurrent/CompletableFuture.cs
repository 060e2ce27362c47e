// Stand-in for the Android platform: java.util.concurrent.CompletableFuture (added with the Sceneform stand-in,
// whose builders return one); dependent actions run on the main loop once it is complete.
using System;
using System.Collections.Generic;
using Java.Util.Functions;

namespace Java.Util.Concurrent
{
    public class CompletableFuture : Java.Lang.Object
    {
        private readonly List<Action> waiting = new();

        public bool IsDone { get; private set; }

        public Java.Lang.Object Value { get; private set; }

        public static CompletableFuture CompletedFuture(Java.Lang.Object value)
        {
            var future = new CompletableFuture();
            future.Complete(value);
            return future;
        }

        public bool Complete(Java.Lang.Object value)
        {
            if (IsDone)
            {
                return false;
            }
            Value = value;
            IsDone = true;
            waiting.ForEach(a => StandIn.MainLoop.Post(a));
            waiting.Clear();
            return true;
        }

        public CompletableFuture ThenAccept(IConsumer action)
        {
            var next = new CompletableFuture();
            void Run()
            {
                action.Accept(Value);
                next.Complete(null);
            }
            if (IsDone)
            {
                StandIn.MainLoop.Post(Run);
            }
            else
            {
                waiting.Add(Run);
            }
            return next;
        }

        /// <summary>The stand-in's futures never fail, so the function is never called and the stage is this one.</summary>
        public CompletableFuture Exceptionally(IFunction fn) => this;
    }
}
