/*
 * Exposes read-write application settings: login requirement, archive reminder interval and next
 * due date, board setting failure times per key, startup water behavior, moving to load at method
 * end, and power display mode.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Taldarix.Common.Interfaces
{
    public interface ISonoLabSettingsRepository
	{
		bool LoginRequired { get; set; }
		int RemindToArchiveEvery { get; set; }
		DateTime NextReminderDueDate { get; set; }
		bool SonoLabEnabled { get; set; }
		Dictionary<string, List<DateTime>> LastBoardSettingFailures { get; set; }
		StartupWaterBehaviorOption StartupWaterBehavior { get; set; }
		bool MoveToLoadAtMethodEnd { get; set; }
		PowerDisplay PowerDisplay { get; set; }
	}
}
