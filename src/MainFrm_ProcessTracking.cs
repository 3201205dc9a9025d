/*
 * Declares MainFrm's process-tracking state: advisor impacts, last refresh time, per-name profiles
 * and a concurrent event queue with its consumer.
 */
using System.Collections.Concurrent;
using FenvaBex.Core;
using FenvaBex.ProcessManagement;

namespace FenvaBex
{
    partial class MainFrm
    {
        private List<ImpactProcessAdvisor.Impact>? _impactAdvisorImpacts;
        private DateTime _lastProcessRefreshTime = DateTime.MinValue;
        /// <summary>
        /// Ordinal case-insensitive keys make names that differ only in case share one profile.
        /// </summary>
        private readonly Dictionary<string, ProcessProfile> _processProfiles = new(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentQueue<ProcessEvent> _processEventQueue = new();
        private ProcessEventConsumer _processEventConsumer;
    }
}
