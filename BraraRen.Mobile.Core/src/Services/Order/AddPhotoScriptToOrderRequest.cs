/*
 * Bundles a photo stream, its script timing and an optional existing image identifier for adding
 * to an order.
 */
using System.IO;
using BraraRen.Mobile.Core.Screens.PhotoScript.Models;

namespace BraraRen.Mobile.Core.Services.Order
{
	public record AddPhotoScriptToOrderRequest(MemoryStream PhotoStream, PhotoScriptTiming Timing, string? ExistingImageIdentifier = null);
}
