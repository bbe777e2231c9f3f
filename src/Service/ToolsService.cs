/*
 * Registry of tools grouped by ToolTypes that also tracks the upgradable ones, the lowest upgrade
 * level among them, and how many tools sit at that level. The tool dictionary is created by the
 * first AddTool; until then the getters return null and RemoveTool does nothing. When
 * minLevelCounter drops to zero, the lowest level is recomputed from the upgradable tools still
 * listed, and the shop manager is asked to remove the group-upgrade lot of the first of them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Service
{
	public sealed class ToolsService
	{
	    private Dictionary<ToolTypes, List<Tool>> _tools;
	    private bool _wasInited;
	    
	    private List<Tool> _upgradableTools;
        private UpgradeLevel _minUpgradeLevel;
        /// <summary>
        /// Number of upgradable tools at _minUpgradeLevel.
        /// </summary>
        private int _minLevelCounter;
	    
		// Singleton access.
		private static class Nested
		{
			internal static readonly ToolsService   __instance = new ToolsService();
		}		
		public static ToolsService instance {
			get { return Nested.__instance; }
		}
		
		private ToolsService() {
		}

        /// <summary>
        /// Creates the dictionary once and always returns true.
        /// </summary>
        private bool Init() {
            if (!_wasInited) {
                if (_tools == null) {
                    _tools = new Dictionary<ToolTypes, List<Tool>>();
                }

                _wasInited = true;
            }
            
            return _wasInited;
        }
		
		public List<Tool> upgradableTools {
            get {
                if (_upgradableTools == null) {
                    _upgradableTools = new List<Tool>();
                }
				
                return _upgradableTools;
            }
        }
        
        public UpgradeLevel minUpgradeLevel {
            get { return _minUpgradeLevel; }
        }
        
        public int minLevelCounter {
            get { return _minLevelCounter; }
            set {
                _minLevelCounter = value;

                // Example: if the upgradable list now holds tools at levels B and C, with B below
                // C, setting the counter to 0 rescans the list and leaves B as the minimum with a
                // counter of 1.
                if (_minLevelCounter <= 0) {
                    _minLevelCounter = 0;
                    _minUpgradeLevel = UpgradeLevel.None;
                    _RefreshMinUpgradeLevel();
                }
            }
        }
        
		/// <summary>
		/// Duplicates are not checked, so adding the same tool twice lists it twice and counts it
		/// twice toward the minimum level.
		/// </summary>
		public void AddTool(Tool tool, ToolTypes toolType) {
		    Init();

		    List<Tool> tools = null;
            
		    if (!_tools.ContainsKey(toolType)) {
		        tools = new List<Tool>();
		        _tools.Add(toolType, tools);
		    }
		    else {
		        tools = _tools[toolType];
		    }

		    tools.Add(tool);

            _AddUpgradable(tool);
		}
		
		public void RemoveTool(Tool tool, ToolTypes toolType) {
		    if (!_wasInited) {
                return;
            }
		    if (_tools.ContainsKey(toolType)) {
		        var tools = _tools[toolType];
				tools.Remove(tool);
		    }
		}
		
		/// <summary>
		/// Returns the stored list itself, or null for a type never added.
		/// </summary>
		public List<Tool> GetTools(ToolTypes toolType) {
		    if (!_wasInited) {
                return null;
            }
		    List<Tool> result = null;
		    _tools.TryGetValue(toolType, out result);

		    return result;
		}

		public Tool GetTool(ToolTypes toolType) {
			return GetTool(toolType, 0);
		}

		public Tool GetTool(ToolTypes toolType, int index) {
			if (!_wasInited) {
				return null;
			}
			if (_tools.ContainsKey(toolType)) {
				var tools = _tools[toolType];
				// An index past the end gives null; a negative index makes the list indexer throw.
				if (index >= tools.Count) {
					return null;
				}
				return tools[index];
			}
			return null;
		}

        private void _AddUpgradable(Tool tool) {
            if (tool.upgradable) {
                upgradableTools.Add(tool);

                _MinUpgradeLevel(tool.sharedData.lot.upgradeLevel);
            }
        }

        private void _RemoveUpgradable(Tool tool) {
            if (tool.upgradable) {
                upgradableTools.Remove(tool);
				
                if (_minUpgradeLevel == tool.sharedData.lot.upgradeLevel) {
                    minLevelCounter -=  1;
                }
            }
        }

        private void _RefreshMinUpgradeLevel() {
            foreach (var upgradableTool in upgradableTools) {
                _MinUpgradeLevel(upgradableTool.sharedData.lot.upgradeLevel);
            }

            if (upgradableTools.Count == 0) {
                return;
            }
            
            // Runs only when at least one upgradable tool remains, and passes the lot of the first
            // one in the list.
            ShopService.instance.shopManager.RemoveGroupUpgradesLot(upgradableTools[0].sharedData.lot);
        }
        
        private void _MinUpgradeLevel(UpgradeLevel toolUpgradeLevel) {
            // Relies on UpgradeLevel ordering: a lower level replaces the minimum and restarts the
            // count at 1, an equal one increments it, and a higher one is ignored. Example: levels
            // B, A, A, C give minimum A with a counter of 2.
            if (_minUpgradeLevel == UpgradeLevel.None) {
                _minUpgradeLevel = toolUpgradeLevel;
                _minLevelCounter = 1;
            }
            else if (_minUpgradeLevel > toolUpgradeLevel) {
                _minUpgradeLevel = toolUpgradeLevel;
                _minLevelCounter = 1;
            }
            else if (_minUpgradeLevel == toolUpgradeLevel) {
                _minLevelCounter += 1;
            }
        }
	}
}
