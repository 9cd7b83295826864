public class QnRoot
{
	/// <summary>
	/// Passed where GetAssetBundle takes the bundle's cache version, so DIALOG is the version every
	/// other bundle request uses (3); the chapter preload then serves the dialog bundles.
	/// </summary>
	public enum ASSET_BUNDLE_PRIORITY
	{
		DIALOG = 3
	}
}
