/*
 * Holds two global image repositories, plus builders that fill new repositories with bitmaps
 * converted from embedded resources. Each Build call converts every resource again with
 * ToBitmapImage and returns a fresh repository. The static properties are not initialised here, so
 * they stay null until some code assigns them. Callers look images up by these string keys through
 * ImageRepository.Get.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using VisualRadioPlugin.Properties;
using VisualRadioPlugin.Utils.Helpers;

namespace VisualRadioPlugin.ViewModels.ResourceManagers;

internal static class VisualRadioImageRepository
{
    /// <summary>
    /// Settable from anywhere in the assembly, and reading images through it before assignment
    /// dereferences null.
    /// </summary>
    public static ImageRepository SceneSourceImageRepository { get; set; }

    public static ImageRepository FastActionImageRepository { get; set; }
}

internal static class SceneSourceImageRepositoryBuilder
{
    public static ImageRepository Build()
    {
        // Eleven 64x64 source images. Each key equals its resource property name without the
        // leading underscore.
        return new ImageRepository(new Dictionary<string, BitmapSource>
        {
            { "64x64_source_aux_djinplayer_reserve", Resources._64x64_source_aux_djinplayer_reserve.ToBitmapImage() },
            { "64x64_source_aux_djinplayer_general", Resources._64x64_source_aux_djinplayer_general.ToBitmapImage() },
            { "64x64_source_aux_hdmi", Resources._64x64_source_aux_hdmi.ToBitmapImage() },
            { "64x64_source_aux_sdi", Resources._64x64_source_aux_sdi.ToBitmapImage() },
            { "64x64_source_aux_ip_stream", Resources._64x64_source_aux_ip_stream.ToBitmapImage() },
            { "64x64_source_aux_videocall", Resources._64x64_source_aux_videocall.ToBitmapImage() },
            { "64x64_source_aux_videoplayer", Resources._64x64_source_aux_videoplayer.ToBitmapImage() },
            { "64x64_source_cam_classic", Resources._64x64_source_cam_classic.ToBitmapImage() },
            { "64x64_source_cam_ptz", Resources._64x64_source_cam_ptz.ToBitmapImage() },
            { "64x64_source_cam_sttnr", Resources._64x64_source_cam_sttnr.ToBitmapImage() },
            { "64x64_source_cam_web", Resources._64x64_source_cam_web.ToBitmapImage() },
        });
    }
}

internal static class FastActionImageRepositoryBuilder
{
    public static ImageRepository Build()
    {
        // Eighteen 32x32 images. The two sound-off keys use hyphens where the resource properties
        // use underscores, so a lookup spelled with underscores gets null.
        return new ImageRepository(new Dictionary<string, BitmapSource>
        {
            { "32x32_actions_closeup", Resources._32x32_actions_closeup.ToBitmapImage() },
            { "32x32_actions_multiscreen", Resources._32x32_actions_multiscreen.ToBitmapImage() },
            { "32x32_actions_pause", Resources._32x32_actions_pause.ToBitmapImage() },
            { "32x32_actions_pictureinpicture", Resources._32x32_actions_pictureinpicture.ToBitmapImage() },
            { "32x32_actions_play", Resources._32x32_actions_play.ToBitmapImage() },
            { "32x32_actions_sound-off-1", Resources._32x32_actions_sound_off_1.ToBitmapImage() },
            { "32x32_actions_sound-off", Resources._32x32_actions_sound_off.ToBitmapImage() },
            { "32x32_actions_stop", Resources._32x32_actions_stop.ToBitmapImage() },
            { "32x32_actions_wideshot", Resources._32x32_actions_wideshot.ToBitmapImage() },
            { "32x32_modes_auto", Resources._32x32_modes_auto.ToBitmapImage() },
            { "32x32_modes_podcast", Resources._32x32_modes_podcast.ToBitmapImage() },
            { "32x32_modes_record", Resources._32x32_modes_record.ToBitmapImage() },
            { "32x32_modes_screensaver", Resources._32x32_modes_screensaver.ToBitmapImage() },
            { "32x32_modes_stream", Resources._32x32_modes_stream.ToBitmapImage() },
            { "32x32_overlays_graphics", Resources._32x32_overlays_graphics.ToBitmapImage() },
            { "32x32_overlays_txt", Resources._32x32_overlays_txt.ToBitmapImage() },
            { "32x32_source_mic_active", Resources._32x32_source_mic_active.ToBitmapImage() },
            { "32x32_source_mic_na", Resources._32x32_source_mic_na.ToBitmapImage() },
        });
    }
}
