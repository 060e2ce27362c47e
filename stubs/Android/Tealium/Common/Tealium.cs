// Stand-in for the Tealium analytics SDK: instances only record the views and events the app tracks.
using System.Collections.Generic;

namespace Tealium.Common
{
    public interface ITealium
    {
        void TrackView(string viewName, IDictionary<string, object> data);

        void TrackEvent(string eventName, IDictionary<string, object> data);
    }

    public class TealiumConfig
    {
        public TealiumConfig(string instanceId, string account, string profile, string environment)
        {
            InstanceId = instanceId;
            Account = account;
            Profile = profile;
            Environment = environment;
        }

        public string InstanceId { get; }

        public string Account { get; }

        public string Profile { get; }

        public string Environment { get; }
    }

    public sealed class TealiumInstance : ITealium
    {
        internal TealiumInstance(TealiumConfig config)
        {
            Config = config;
        }

        public TealiumConfig Config { get; }

        /// <summary>What was tracked, in order: ("view" or "event", name, data).</summary>
        public List<(string Kind, string Name, Dictionary<string, object> Data)> Tracked { get; } = new();

        public void TrackView(string viewName, IDictionary<string, object> data) => Tracked.Add(("view", viewName, new Dictionary<string, object>(data ?? new Dictionary<string, object>())));

        public void TrackEvent(string eventName, IDictionary<string, object> data) => Tracked.Add(("event", eventName, new Dictionary<string, object>(data ?? new Dictionary<string, object>())));
    }

    public static class TealiumInstanceManager
    {
        private static readonly Dictionary<string, TealiumInstance> Instances = new();

        public static ITealium GetExistingInstance(string instanceId) => Instances.TryGetValue(instanceId ?? string.Empty, out var t) ? t : null;

        public static ITealium CreateInstance(TealiumConfig config)
        {
            var instance = new TealiumInstance(config);
            Instances[config.InstanceId ?? string.Empty] = instance;
            return instance;
        }
    }
}
