/*
 * A list of rewards transactions tagged with the month they belong to, for grouped display.
 */
using System.Collections.Generic;

using BraraRen.DTO.Rewards;

using NodaTime;

namespace BraraRen.Mobile.Core.Screens.Rewards
{
    public class GroupedTransactionList : List<LoyaltyOneApiTransactionDTO>
    {
        public LocalDate Month { get; set; }

        public GroupedTransactionList(List<LoyaltyOneApiTransactionDTO> items) : base(items)
        {
        }
    }
}
