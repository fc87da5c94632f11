// Stand-in for the native share sheet (namespace VoxelBusters.NativePlugins). No share sheet exists here:
// ShowView logs the text, URL and image and calls the completion back as closed.
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public enum eShareResult { CLOSED }

	public delegate void SharingCompletion(eShareResult result);

	public class ShareSheet
	{
		public string Text;
		public string URL;
		public Texture2D Image;
		public void AttachImage(Texture2D texture) { Image = texture; }
	}

	public class Sharing
	{
		public static ShareSheet lastShown;

		public void ShowView(ShareSheet sheet, SharingCompletion onCompletion)
		{
			Debug.Log("share: " + sheet.Text + " " + sheet.URL + " image " + (sheet.Image != null ? sheet.Image.name : "none"));
			lastShown = sheet;
			onCompletion(eShareResult.CLOSED);
		}
	}

	public static class NPBinding
	{
		public static readonly Sharing Sharing = new Sharing();
	}
}
