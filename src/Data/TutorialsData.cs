using System;
using System.Collections.Generic;
using Mitaro.Obscuring;

namespace ValviNia.Data
{
	/// <summary>
	/// The tutorial step types already passed, stored by full name.
	/// </summary>
	[PrefsData]
	public class TutorialsData : ICryptedPrefsData
	{
		#region Fields

		[PrefsField] public List<Type> StepsPassed = new List<Type>();

		#endregion
	}
}
