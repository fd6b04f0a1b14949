/*
 * Wraps a copied shopping-API order item as an image item implementing IProcurable, with delegates
 * that load thumbnail and full image streams on demand.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using BraraRen.DTO.Markers;

using ShoppingApi.Shared.Enum;

namespace BraraRen.Mobile.Core.Services.Order
{
	public record PhotoScriptOrderItem : ShoppingApi.Shared.DTO.Order.OrderItem, IProcurable
	{
		public string ImageIdentifier { get; set; }
		public Func<CancellationToken, Task<MemoryStream>> ThumbnailStreamGetter { get; set; }
		public Func<CancellationToken, Task<MemoryStream>> ImageStreamGetter { get; set; }

		public PhotoScriptOrderItem(ShoppingApi.Shared.DTO.Order.OrderItem other) : base(other)
		{
		}

		/// <summary>
		/// Hides the base Kind, so Image is returned only when the item is accessed through this
		/// type.
		/// </summary>
		public new OrderItemKind Kind => OrderItemKind.Image;
		string IProcurable.Name => base.Name;
		string IProcurable.Source => base.Source;
		string IProcurable.SourceIdentifier => base.SourceIdentifier;

		/// <summary>
		/// Source "a" and SourceIdentifier "b" give "a.b".
		/// </summary>
		string IProcurable.QualifiedIdentifier => $"{Source}.{SourceIdentifier}";
	}
}
