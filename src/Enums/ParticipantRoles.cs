/*
 * Defines participant roles as bit flags that can combine, e.g. MDTR|HOST equals 5.
 */
using System;

namespace Common.Enums
{
	[Flags]
	public enum ParticipantRoles
	{
		/// <summary>
		/// Zero means no role is set.
		/// </summary>
		Undefined = 0,
		MDTR = 1,
		PCPT = 2,
		HOST = 4,
	}
}
