namespace BraraRen.Mobile.Android.Services.ImageResize
{
	/*
	UNDEFINED = 0
	NORMAL = 1
	FLIP_HORIZONTAL = 2       // left right reversed mirror
	ROTATE_180 = 3
	FLIP_VERTICAL = 4        // upside down mirror
	TRANSPOSE = 5             // flipped about top-left <--> bottom-right axis
	ROTATE_90 = 6             // rotate 90 cw to right it
	TRANSVERSE = 7            // flipped about top-right <--> bottom-left axis
	ROTATE_270 = 8            // rotate 270 to right it
	*/

	public enum ImageOrientation
	{
		/// <summary>
		/// The order must stay as it is: each member's value equals its EXIF orientation tag value,
		/// which is how the tag is parsed.
		/// </summary>
		Undefined,
		Normal,
		FlipHorizontal,
		Rotate180,
		FlipVertical,
		Transpose,
		Rotate90,
		Transverse,
		Rotate270
	}
}
