/*
 * A placeholder NDSS product row for a customer, built with an empty product and a fresh GUID
 * identifier, so the base class skips the order-state subscription.
 */
using System;
using CustomerApi.Shared.DTO;
using BraraRen.DTO.Shared;
using BraraRen.Mobile.Core.Services.Order;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.Scripts.Ndss
{
    #nullable enable
    
    public class NullNdssProductViewModel : NdssProductViewModel
    {
        public NullNdssProductViewModel(CustomerStubDTO customer, Lazy<ILogger> logger, Lazy<IOrderProcurableStateProvider> orderService)
        : base(new CustomerProductDTO()
        {
            CustomerId = customer.CustomerId,
            Identifier = Guid.NewGuid().ToString()
        },
            customer,
            logger,
            orderService)
        {

        }
        
        /// <summary>
        /// Gives the placeholder a stable, customer-based Id instead of one derived from the random
        /// product identifier.
        /// </summary>
        public override string Id => $"{CustomerId}.header";
        
    }
}
