/*
 * Receives player state updates and queues them on a dataflow ActionBlock, which by default
 * handles them one at a time off the caller's thread. For each update it computes the changes in
 * the player queue, builds the action configs those changes trigger, and hands them to the
 * executor. PlayerQueueTracker carries state from one update to the next, so this sequential
 * processing keeps the change detection consistent.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks.Dataflow;
using VisualRadioPlugin.BL.Components.Common;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.Models;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.PlayerTrackers;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions;
using VisualRadioPlugin.Utils;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.Helpers;

namespace VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.PlayerActions
{
	public class PlayerActionManager : IDisposable
	{
		public PlayerQueueTracker PlayerQueueTracker { get; } = new PlayerQueueTracker();

		private readonly ConfigRepository _configRepository;
		private readonly PlayerActionExecutor _actionExecutor;
		private readonly ActionBlock<Tuple<PlayerState, Stopwatch>> _playerDataChangedQueue;

		private bool _disposed;

		public PlayerActionManager(
			ILocalEventManager event_manager,
			ConfigRepository config_repository)
		{
			_configRepository = config_repository;
			_actionExecutor = new PlayerActionExecutor(event_manager);
			_playerDataChangedQueue = new ActionBlock<Tuple<PlayerState, Stopwatch>>(tuple =>
			{
				try
				{
					ProcessPlayerDataChanges(tuple.Item1, tuple.Item2);
				}
				catch (Exception ex)
				{
					// An exception escaping an ActionBlock delegate faults the block, so it is
					// logged here to keep later updates flowing.
					PluginLog.LogException(ex);
				}
			});
		}

		public void OnPlayerDataChanged(PlayerState player_state, Stopwatch delay_sw)
		{
			_playerDataChangedQueue.Post(new Tuple<PlayerState, Stopwatch>(player_state, delay_sw));
		}

		private void ProcessPlayerDataChanges(PlayerState player_state, Stopwatch delay_sw)
		{
			if (!VisualRadioPluginLicenseChecker.HasActionManagerLicense)
			{
				return;
			}

			// Both early returns happen before UpdateStateWith, so the tracker is not advanced
			// while the license or the conditions are missing.
			var action_conditions = _configRepository.CachedConfig.ExternalConditions;
			if (action_conditions == null)
			{
				return;
			}

			var player_changes = PlayerQueueTracker.UpdateStateWith(player_state);
			var action_configs =
				PlayerActionConfigFactory
					.FindAndBuildTriggeredActions(player_changes, action_conditions)
					.ToList();
			foreach (var action_config in action_configs)
			{
				// The next element comes from the tracker's state after the current update, and
				// the stopwatch passed to Init carries the delay measured since the update
				// arrived.
				var next_elem = PlayerQueueTracker.FindNextElem(action_config.CurrentElem);
				action_config.Init(next_elem, delay_sw);
			}

			if (action_configs.Any())
			{
				_actionExecutor.AddActions(action_configs, player_state.PlayingElems);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}

			if (disposing)
			{
				_actionExecutor?.Dispose();
			}

			_disposed = true;
		}
	}
}
