/*
 * Reads every license flag once, in the static constructor, by passing a key to
 * Configuration.CheckLicense and treating any nonzero result as granted. Each public property
 * reports its own flag or the AllowAllPlugins flag, so that one key unlocks them all. The flags
 * are static readonly and cannot change for the app domain's lifetime, so a license changed later
 * is not seen.
 */
using Solrovan.Sys;

namespace VisualRadioPlugin
{
    internal static class VisualRadioPluginLicenseChecker
    {
        private static readonly bool _allowAllPlugins;
        private static readonly bool _hasSceneManagerLicense;
        private static readonly bool _hasActionManagerLicense;
        private static readonly bool _hasVmixDriverLicense;
        private static readonly bool _hasCameraControlLicense;
        private static readonly bool _hasVmixPodCastsLicense;

        public static bool HasSceneManagerLicense => _hasSceneManagerLicense || _allowAllPlugins;
        public static bool HasActionManagerLicense => _hasActionManagerLicense || _allowAllPlugins;
        public static bool HasVmixDriverLicense => _hasVmixDriverLicense || _allowAllPlugins;
        public static bool HasCameraControlLicense => _hasCameraControlLicense || _allowAllPlugins;
        public static bool HasVmixPodCastsLicense => _hasVmixPodCastsLicense || _allowAllPlugins;

        static VisualRadioPluginLicenseChecker()
        {
            // For example, if this check returns nonzero, HasVmixDriverLicense is true even when
            // VR_DRIVER_VMIX returns 0.
            _allowAllPlugins = Configuration.CheckLicense("AllowAllPlugins") != 0;
            _hasSceneManagerLicense = Configuration.CheckLicense("VR_SCENE_MANAGER") != 0;
            _hasActionManagerLicense = Configuration.CheckLicense("VR_ACTION_MANAGER") != 0;
            _hasVmixDriverLicense = Configuration.CheckLicense("VR_DRIVER_VMIX") != 0;
            _hasCameraControlLicense = Configuration.CheckLicense("VR_CAM_CTRL") != 0;
            _hasVmixPodCastsLicense = Configuration.CheckLicense("component:PodCasts.Settings.ExtenderPlugin") != 0;
        }
    }
}
