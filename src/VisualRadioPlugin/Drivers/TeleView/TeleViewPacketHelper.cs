using VisualRadioPlugin.Drivers.Visca;

namespace VisualRadioPlugin.Drivers.TeleView
{
	/// <summary>
	/// Хелпер для подготовки пакетов для драйвере TeleViewCameraDriver
	/// </summary>
	public static class TeleViewPacketHelper
	{
		/// <summary>
		/// Подготовить пакет для получения текущего значения усиления камеры
		/// </summary>
		public static ViscaPacket PrepareGetGainValuePacket()
		{
			// Built as an inquiry in camera category 1, so it asks the camera for its gain rather
			// than setting it.
			var request = new ViscaPacket(
				VISCA_FORMATTING.VISCA_INQUIRY,
				VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1,
				VISCA_COMMANDS.VISCA_GAIN);

			request.AppendByte(VISCA_COMMANDS.VISCA_GAIN);

			return request;
		}
	}
}
