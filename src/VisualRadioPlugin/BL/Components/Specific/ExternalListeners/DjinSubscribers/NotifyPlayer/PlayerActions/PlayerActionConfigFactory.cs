/*
 * Turns one set of player queue changes into the action configs those changes trigger. Each kind
 * of change (any started element, first of block, last of block, overdue last of block) is matched
 * only against conditions of the corresponding type. A condition fires for an element when every
 * term it configures holds. Within each group, only the fired conditions with the highest priority
 * are kept, and each of their sequence configs becomes one action bound to that element. Results
 * are produced lazily, so no matching runs until the caller enumerates them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.Models;
using static VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.PlayerTrackers.PlayerQueueTracker;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions;
using VisualRadioPlugin.Utils.Helpers;

namespace VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.PlayerActions
{
	public static class PlayerActionConfigFactory
	{
		/// <summary>
		/// Output order follows the change kinds: started, first in block, last in block, then
		/// overdue last in block.
		/// </summary>
		public static IEnumerable<PlayerActionConfig> FindAndBuildTriggeredActions(StateChanges player_changes, ICollection<ExternalConditionConfig> all_condition_configs)
		{
			var started_all_elems_conditions = all_condition_configs.Where(x => x.Type == ExternalConditionType.AnyElement).ToList();
			foreach (var action_config in FindAndBuildTriggeredActions(player_changes.StartedAllElems, started_all_elems_conditions))
			{
				yield return action_config;
			}

			var started_first_in_block_conditions = all_condition_configs.Where(x => x.Type == ExternalConditionType.FirstElementOfBlock).ToList();
			foreach (var action_config in FindAndBuildTriggeredActions(player_changes.StartedFirstInBlockElems, started_first_in_block_conditions))
			{
				yield return action_config;
			}

			var last_elem_conditions = all_condition_configs.Where(x => x.Type == ExternalConditionType.LastElementOfBlock).ToList();
			foreach (var action_config in FindAndBuildTriggeredActions(player_changes.StartedLastInBlockElems, last_elem_conditions))
			{
				yield return action_config;
			}

			// Overdue elements reuse the last-of-block conditions, but their actions are flagged
			// as overdue.
			foreach (var action_config in FindAndBuildTriggeredActions(player_changes.OverdueStartedLastInBlockElems, last_elem_conditions, is_overdue: true))
			{
				yield return action_config;
			}
		}

		private static IEnumerable<PlayerActionConfig> FindAndBuildTriggeredActions(
			IReadOnlyCollection<PlayerElem> elems,
			IReadOnlyCollection<ExternalConditionConfig> conditions,
			bool is_overdue = false)
		{
			// Taken together, these branches yield nothing when either the elements or the
			// conditions are empty.
			if (!elems.IsEmpty() && conditions.IsEmpty())
			{
				yield break;
			}
			else if (elems.IsEmpty())
			{
				yield break;
			}
			else if (conditions.IsEmpty())
			{
				yield break;
			}

			foreach (var elem in elems)
			{
				// Priority filtering runs per element, so a condition's priority only competes
				// with other conditions that fired for the same element.
				var fulfilled_conditions =
					FilterConditions(FindFulfilledConditions(elem, conditions));

				foreach (var sequence_conf in fulfilled_conditions.SelectMany(x => x.SequenceConfigs))
				{
					// An overdue element drops any sequence whose early-completion setting is
					// NotExecute.
					if (is_overdue && sequence_conf.EarlyCompletionType == EarlyCompletionType.NotExecute)
					{
						continue;
					}

					yield return new PlayerActionConfig(sequence_conf, elem, is_overdue);
				}
			}
		}

		private static IEnumerable<ExternalConditionConfig> FindFulfilledConditions(
			PlayerElem elem,
			IEnumerable<ExternalConditionConfig> conditions)
		{
			foreach (var condition in conditions)
			{
				// Both masks use the same bits: 0 block media type, 1 element media type, 2 block
				// attribute, 3 element attribute. For example, a condition with a block media type
				// and an element attribute enables 9. If only the block type matches, complete is
				// 1, so the condition does not fire.
				var terms_complete = 0;
				var enable_terms = 0;
				if (condition.BlockAttribute != null)
				{
					enable_terms |= 1 << 2;
					// A "key=value" setting such as "mode=live" gives key "mode" and value "live".
					// A bare "mode" gives value "", and text after a second '=' is ignored.
					var block_attr_parts = condition.BlockAttribute.Split('=');
					if (block_attr_parts.Length > 0)
					{
						var attr_key = block_attr_parts[0];
						var attr_value = block_attr_parts.Length > 1 ? block_attr_parts[1] : "";
						if (elem.ContainsBlockAttribute(attr_key, attr_value))
						{
							terms_complete |= 1 << 2;
						}
					}
				}
				if (condition.BlockMediaType != null)
				{
					enable_terms |= 1 << 0;
					if (condition.BlockMediaType == elem.ScheduleElemInfo?.BlockType)
					{
						terms_complete |= 1 << 0;
					}
				}
				// Element-level terms only count for AnyElement conditions; block conditions
				// ignore them.
				if (condition.Type == ExternalConditionType.AnyElement && condition.ElementAttribute != null)
				{
					enable_terms |= 1 << 3;
					var element_attr_parts = condition.ElementAttribute.Split('=');
					if (element_attr_parts.Length > 0)
					{
						var attr_key = element_attr_parts[0];
						var attr_value = element_attr_parts.Length > 1 ? element_attr_parts[1] : "";
						if (elem.ContainsElemAttribute(attr_key, attr_value))
						{
							terms_complete |= 1 << 3;
						}
					}
				}
				if (condition.Type == ExternalConditionType.AnyElement && condition.ElementMediaType != null)
				{
					enable_terms |= 1 << 1;
					if (condition.ElementMediaType == elem.ElemType)
					{
						terms_complete |= 1 << 1;
					}
				}
				// A condition with no terms configured never fires, because complete stays 0.
				if (terms_complete != 0 && terms_complete == enable_terms)
				{
					yield return condition;
				}
			}
		}

		private static IEnumerable<ExternalConditionConfig> FilterConditions(IEnumerable<ExternalConditionConfig> conditions)
		{
			var grouped = new Dictionary<string, List<ExternalConditionConfig>>();

			foreach (var condition in conditions)
			{
				if (!grouped.ContainsKey(condition.Group))
				{
					grouped.Add(condition.Group, new List<ExternalConditionConfig>());
				}
				grouped[condition.Group].Add(condition);
			}

			var result = new List<ExternalConditionConfig>();
			foreach (var group in grouped.Values)
			{
				// Ties are all kept: priorities 1, 3 and 3 in one group leave both conditions with
				// priority 3.
				var max_priority = group.Max(x => x.Priority);
				result.AddRange(group.Where(x => x.Priority == max_priority));
			}

			return result;
		}
	}
}
