/*
 * Holds the front configuration. Each ChangeDirectoryForSettings call replaces it with a new
 * FrontConfig read from SettingsFrontBB.xml in the given screen's folder under the parameters
 * path. Until then FrontConfig is null.
 */
using Brarovo.Front.Api.ObreVex.Common;
using ZalbeTro.Domain.Configs.Interfaces;
using System.IO;

namespace ZalbeTro.Domain.Configs;

public class Configs :  IConfigs
{
	public IFrontConfig FrontConfig
	{
		get 
		{
			return frontConfig;
		}
	}

	private IFrontConfig frontConfig;
	public void ChangeDirectoryForSettings(string screen)
	{
		LoadFrontConfig(screen);
	}

	private void LoadFrontConfig(string screen)
    {
        var frontConfigFile = Path.Combine(Brarovo.Common.Config.Config.PathToPar, screen, "SettingsFrontBB.xml");
		frontConfig = new FrontConfig();
        SettingsReader.Read(frontConfigFile, frontConfig);
    }
}
