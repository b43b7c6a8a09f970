/*
 * Singleton component that on Awake loads the DorretraSDKConfig asset from Resources by
 * kConfigFileName and exposes it through config.
 */
using UnityEngine;

using SolneNo;
using SolneNo.UI_Page;

namespace Dorretra.Config
{
	public class DorretraConfigManager : Singleton<DorretraConfigManager>
	{
		public const string kConfigFilePath = "";

		public const string kConfigFileName = "DorretraSDKConfig";

		static public string configFileLoadPath
		{
			get
			{
				return kConfigFileName;
			}
		}

		DorretraSDKConfig _config;

		public DorretraSDKConfig config
		{
			get
			{
				return _config;
			}
		}


		void Awake()
		{
			// Resources.Load returns null when no asset has that name, so config stays null then,
			// and it is also null before Awake runs.
			_config = Resources.Load<DorretraSDKConfig>(configFileLoadPath);
		}


	}//End of class
}//End of namespace
