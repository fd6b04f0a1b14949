/*
 * Describes the result of an order change: either nothing changed, or the order moved from one
 * store to another with per-kind item quantity differences and old and new totals. The two static
 * members build these two shapes, and every other property keeps its default unless set.
 */
using System.Collections.Generic;
using System.Linq;
using ShoppingApi.Shared.Enum;

namespace BraraRen.Mobile.Core.Services.Order
{
	public record ChangeOrderOutcome
	{
		/// <summary>
		/// Each read builds a new instance, so changing one does not affect later reads; its store
		/// names stay null and its collections stay empty.
		/// </summary>
		public static ChangeOrderOutcome None
		{
			get
			{
				var ret = new ChangeOrderOutcome()
				{
					Changed = false
				};
				return ret;
			}
		}

		public static ChangeOrderOutcome Success(string from, string to, Dictionary<OrderItemKind, Difference<int>> itemChanges, decimal oldTotal, decimal newTotal)
		{
			return new ChangeOrderOutcome
			{
				Changed = true,
				OldStore = from,
				NewStore = to,
				ItemChanges = itemChanges,
				OldTotal = oldTotal,
				NewTotal = newTotal,
			};
		}

		public bool Changed { get; set; }
		public string OldStore { get; set; }
		public string NewStore { get; set; }
		Dictionary<OrderItemKind, Difference<int>> itemChanges = new Dictionary<OrderItemKind, Difference<int>>();
		public Dictionary<OrderItemKind, Difference<int>> ItemChanges
		{
			get => itemChanges;
			set => itemChanges = value;
		}
		public decimal OldTotal { get; set; }
		public decimal NewTotal { get; set; }
		/// <summary>
		/// Success does not fill this list, so it stays empty unless a caller assigns or adds to
		/// it.
		/// </summary>
		List<string> removedItems = new List<string>() { };
		public List<string> RemovedItems
		{
			get => removedItems;
			set => removedItems = value;
		}
	}
}
