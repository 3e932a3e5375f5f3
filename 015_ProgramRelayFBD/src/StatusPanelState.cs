/*
 * Holds a status panel control together with its panel type and a flag saying whether it may be
 * hidden, and maps panel types to bits of a visibility mask. SetVisibility looks up the bit for a
 * type through GetVisibilityStatusByPanelType. It then sets or clears only that bit in the
 * caller's mask, leaving the bits of other panels as they were.
 */
using System;
using System.Windows.Forms;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD {
	internal class StatusPanelState {
		public Control Panel { get; }
		public TypeStatusPanel TypePanel { get; }
		public bool CanHide { get; set; } = true;

		public StatusPanelState(Control panel, TypeStatusPanel typePanel) {
			this.Panel = panel;
			this.TypePanel = typePanel;
		}
		internal static void SetVisibility(ref VisibledStatusPanel state, TypeStatusPanel typePanel, bool isPanelVisible) {
			VisibledStatusPanel visabilityStatusByPanelType = GetVisibilityStatusByPanelType(typePanel);
			// Example: with Ram and Rom set, hiding Rom computes state & ~Rom and leaves only Ram.
			// Showing a panel that is already visible leaves state unchanged.
			state = isPanelVisible ? (state | visabilityStatusByPanelType) : (state & ~visabilityStatusByPanelType);
		}
		internal static VisibledStatusPanel GetVisibilityStatusByPanelType(TypeStatusPanel typePanel) {
			VisibledStatusPanel visibledStatusPanel;
			switch (typePanel) {
			case TypeStatusPanel.Ram:
				visibledStatusPanel = VisibledStatusPanel.Ram;
				break;
			case TypeStatusPanel.Rom:
				visibledStatusPanel = VisibledStatusPanel.Rom;
				break;
			case TypeStatusPanel.Retain:
				visibledStatusPanel = VisibledStatusPanel.Retain;
				break;
			case TypeStatusPanel.Stack:
				visibledStatusPanel = VisibledStatusPanel.Stack;
				break;
			case TypeStatusPanel.Variable:
				visibledStatusPanel = VisibledStatusPanel.Variable;
				break;
			case TypeStatusPanel.FunctionalBlock:
				visibledStatusPanel = VisibledStatusPanel.FunctionalBlock;
				break;
			case TypeStatusPanel.SystemRetain:
				visibledStatusPanel = VisibledStatusPanel.SystemRetain;
				break;
			case TypeStatusPanel.SystemRam:
				visibledStatusPanel = VisibledStatusPanel.SystemRam;
				break;
			case TypeStatusPanel.VisualizationRam:
				visibledStatusPanel = VisibledStatusPanel.VisualizationRam;
				break;
			case TypeStatusPanel.VisualizationRom:
				visibledStatusPanel = VisibledStatusPanel.VisualizationRom;
				break;
			case TypeStatusPanel.VisualizationResourcesRom:
				visibledStatusPanel = VisibledStatusPanel.VisualizationResourcesRom;
				break;
			default:
				// Any other value, such as an undefined number cast to the enum, throws with the
				// resource message instead of mapping to no bit.
				throw new NotSupportedException(Resources.StatusPanelTypeNotSupported);
			}
			return visibledStatusPanel;
		}
	}
}
