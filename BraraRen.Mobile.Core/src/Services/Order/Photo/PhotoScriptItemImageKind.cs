/*
 * Selects full-size or thumbnail image; Fullsize is the default value.
 */
namespace BraraRen.Mobile.Core.Services.Order.Photo
{
	public enum PhotoScriptItemImageKind
	{
		Fullsize,
		Thumbnail,
	}
}
