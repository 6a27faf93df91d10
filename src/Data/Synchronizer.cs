using System.Collections.Generic;
using Mitaro.Obscuring;
using Zenject;

namespace ValviNia.Data
{
	/// <summary>
	/// With Config.SyncGoogle, loads the cloud save at start; once it is loaded, every data holder
	/// reads its values again from the restored table, or writes its own where the table has none.
	/// </summary>
	public class Synchronizer : IInitializable
	{
		#region Fields

		[Inject] private Config.Config _config = null;
		[Inject] private List<ICryptedDataHolder> _holders = null;

		#endregion

		#region Methods

		public void Initialize()
		{
			if (!_config.SyncGoogle)
				return;

			CryptedPrefs.CloudLoadDone += OnCloudLoadDone;
			CryptedPrefs.LoadCloud();
		}

		private void OnCloudLoadDone()
		{
			CryptedPrefs.CloudLoadDone -= OnCloudLoadDone;
			_holders.ForEach(holder =>
			{
				// A table saved after a Clear may lack a holder's entry: as on a first start, the
				// holder keeps its data and writes it.
				try
				{
					holder.Read();
				}
				catch (KeyNotFoundException)
				{
					holder.Write();
				}
			});
		}

		#endregion
	}
}
