using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Reflection;
using BraraRen.ApiClient;
using BraraRen.ApiClient.Base;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.ApiClientRefitInternalGenerated;
using Refit;
using BraraRen.DTO.Order;
using BraraRen.DTO.Prescription;
using BraraRen.DTO.Product;
using BraraRen.DTO.Rewards;
using ShoppingApi.Shared.DTO.DeliveryOptions;

namespace Refit.Implementation {
    // Auto-generated code : DO NOT EDIT!
    internal static partial class Generated
    {
    partial class BraraRenApiClientIOrderApi : IOrderApi {

        async Task<GetStandardDeliveryFeesResponseDTO> IOrderApi.GetStandardDeliveryFees(GetStandardDeliveryFeesRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("GetStandardDeliveryFees", ______typeParameters12);
            try {
                var ______result = ((Task<GetStandardDeliveryFeesResponseDTO>)______func(this.Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        private static readonly Type[] ______typeParameters = new Type[] { typeof(PerformOrderActionRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters0 = new Type[] { typeof(GetOrderProductSuggestionsRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters1 = new Type[] { typeof(GetOrderHistoryRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters2 = new Type[] { typeof(GetMobileCrossOrderRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters3 = new Type[] { typeof(UpdateOrderAvailabilityRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters4 = new Type[] { typeof(GetDeliveryOptionsRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters5 = new Type[] { typeof(GetStandardDeliveryFeesRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters6 = new Type[] { typeof(PerformOrderActionRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters7 = new Type[] { typeof(GetOrderProductSuggestionsRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters8 = new Type[] { typeof(GetOrderHistoryRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters9 = new Type[] { typeof(GetMobileCrossOrderRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters10 = new Type[] { typeof(UpdateOrderAvailabilityRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters11 = new Type[] { typeof(GetDeliveryOptionsRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters12 = new Type[] { typeof(GetStandardDeliveryFeesRequestDTO), typeof(CancellationToken) };
    }
    
    [ExcludeFromCodeCoverage]
    [Preserve]
    [Obfuscation(Exclude=true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    class BraraRenApiClientIPrescriptionApi : IPrescriptionApi {
        
        private readonly IRequestBuilder requestBuilder;

        public HttpClient Client { get; }
        public BraraRenApiClientIPrescriptionApi(HttpClient client, IRequestBuilder requestBuilder) {
            Client = client;
            this.requestBuilder = requestBuilder;
        }



        public async Task<ArchiveCustomerPrescriptionResponseDTO> ArchiveCustomerPrescription(ArchiveCustomerPrescriptionRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("ArchiveCustomerPrescription", ______typeParameters);
            try {
                var ______result = ((Task<BraraRen.DTO.Prescription.ArchiveCustomerPrescriptionResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        public async Task<RemoveCustomerPrescriptionResponseDTO> RemoveCustomerPrescription(RemoveCustomerPrescriptionRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("RemoveCustomerPrescription", ______typeParameters0);
            try {
                var ______result = ((Task<BraraRen.DTO.Prescription.RemoveCustomerPrescriptionResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        public async Task<RestoreCustomerPrescriptionResponseDTO> RestoreCustomerPrescription(RestoreCustomerPrescriptionRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("RestoreCustomerPrescription", ______typeParameters1);
            try {
                var ______result = ((Task<BraraRen.DTO.Prescription.RestoreCustomerPrescriptionResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        public async Task<GetCustomerPrescriptionsResponseDTO> GetCustomerPrescriptions(GetCustomerPrescriptionsRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("GetCustomerPrescriptions", ______typeParameters2);
            try {
                var ______result = ((Task<BraraRen.DTO.Prescription.GetCustomerPrescriptionsResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        public async Task<SetCustomerPrescriptionGroupOptionsResponseDTO> SetCustomerPrescriptionGroupOptions(SetCustomerPrescriptionGroupOptionsRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("SetCustomerPrescriptionGroupOptions", ______typeParameters3);
            try {
                var ______result = ((Task<BraraRen.DTO.Prescription.SetCustomerPrescriptionGroupOptionsResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        public async Task<SetCustomerPrescriptionAslVisibilityResponseDTO> SetCustomerPrescriptionAslVisibility(SetCustomerPrescriptionAslVisibilityRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("SetCustomerPrescriptionAslVisibility", ______typeParameters4);
            try {
                var ______result = ((Task<BraraRen.DTO.Prescription.SetCustomerPrescriptionAslVisibilityResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        async Task<ArchiveCustomerPrescriptionResponseDTO> IPrescriptionApi.ArchiveCustomerPrescription(ArchiveCustomerPrescriptionRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("ArchiveCustomerPrescription", ______typeParameters5);
            try {
                var ______result = ((Task<ArchiveCustomerPrescriptionResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        async Task<RemoveCustomerPrescriptionResponseDTO> IPrescriptionApi.RemoveCustomerPrescription(RemoveCustomerPrescriptionRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("RemoveCustomerPrescription", ______typeParameters6);
            try {
                var ______result = ((Task<RemoveCustomerPrescriptionResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        async Task<RestoreCustomerPrescriptionResponseDTO> IPrescriptionApi.RestoreCustomerPrescription(RestoreCustomerPrescriptionRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("RestoreCustomerPrescription", ______typeParameters7);
            try {
                var ______result = ((Task<RestoreCustomerPrescriptionResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        async Task<GetCustomerPrescriptionsResponseDTO> IPrescriptionApi.GetCustomerPrescriptions(GetCustomerPrescriptionsRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("GetCustomerPrescriptions", ______typeParameters8);
            try {
                var ______result = ((Task<GetCustomerPrescriptionsResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        async Task<SetCustomerPrescriptionGroupOptionsResponseDTO> IPrescriptionApi.SetCustomerPrescriptionGroupOptions(SetCustomerPrescriptionGroupOptionsRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("SetCustomerPrescriptionGroupOptions", ______typeParameters9);
            try {
                var ______result = ((Task<SetCustomerPrescriptionGroupOptionsResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        async Task<SetCustomerPrescriptionAslVisibilityResponseDTO> IPrescriptionApi.SetCustomerPrescriptionAslVisibility(SetCustomerPrescriptionAslVisibilityRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("SetCustomerPrescriptionAslVisibility", ______typeParameters10);
            try {
                var ______result = ((Task<SetCustomerPrescriptionAslVisibilityResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        private static readonly Type[] ______typeParameters = new Type[] { typeof(ArchiveCustomerPrescriptionRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters0 = new Type[] { typeof(RemoveCustomerPrescriptionRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters1 = new Type[] { typeof(RestoreCustomerPrescriptionRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters2 = new Type[] { typeof(GetCustomerPrescriptionsRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters3 = new Type[] { typeof(SetCustomerPrescriptionGroupOptionsRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters4 = new Type[] { typeof(SetCustomerPrescriptionAslVisibilityRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters5 = new Type[] { typeof(ArchiveCustomerPrescriptionRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters6 = new Type[] { typeof(RemoveCustomerPrescriptionRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters7 = new Type[] { typeof(RestoreCustomerPrescriptionRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters8 = new Type[] { typeof(GetCustomerPrescriptionsRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters9 = new Type[] { typeof(SetCustomerPrescriptionGroupOptionsRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters10 = new Type[] { typeof(SetCustomerPrescriptionAslVisibilityRequestDTO), typeof(CancellationToken) };
    }
    
    [ExcludeFromCodeCoverage]
    [Preserve]
    [Obfuscation(Exclude=true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    class BraraRenApiClientIProductApi : IProductApi {
        
        private readonly IRequestBuilder requestBuilder;

        public HttpClient Client { get; }
        public BraraRenApiClientIProductApi(HttpClient client, IRequestBuilder requestBuilder) {
            Client = client;
            this.requestBuilder = requestBuilder;
        }




        public async Task<GetProductListResponseDTO> GetProductList(GetProductListRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("GetProductList", ______typeParameters);
            try {
                var ______result = ((Task<BraraRen.DTO.Product.GetProductListResponseDTO>)______func(this.Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        public async Task<GetProductDetailResponseDTO> GetProductDetail(GetProductDetailRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("GetProductDetail", ______typeParameters0);
            try {
                var ______result = ((Task<BraraRen.DTO.Product.GetProductDetailResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        public async Task<GetProductCategoryListResponseDTO> GetProductCategoryList(GetProductCategoryListRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("GetProductCategoryList", ______typeParameters1);
            try {
                var ______result = ((Task<BraraRen.DTO.Product.GetProductCategoryListResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        public async Task<GetProductReviewListResponseDTO> GetProductReviewList(GetProductReviewListRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("GetProductReviewList", ______typeParameters2);
            try {
                var ______result = ((Task<BraraRen.DTO.Product.GetProductReviewListResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        async Task<GetProductListResponseDTO> IProductApi.GetProductList(GetProductListRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("GetProductList", ______typeParameters3);
            try {
                var ______result = ((Task<GetProductListResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        async Task<GetProductDetailResponseDTO> IProductApi.GetProductDetail(GetProductDetailRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("GetProductDetail", ______typeParameters4);
            try {
                var ______result = ((Task<GetProductDetailResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        async Task<GetProductCategoryListResponseDTO> IProductApi.GetProductCategoryList(GetProductCategoryListRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("GetProductCategoryList", ______typeParameters5);
            try {
                var ______result = ((Task<GetProductCategoryListResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        async Task<GetProductReviewListResponseDTO> IProductApi.GetProductReviewList(GetProductReviewListRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("GetProductReviewList", ______typeParameters6);
            try {
                var ______result = ((Task<GetProductReviewListResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        private static readonly Type[] ______typeParameters = new Type[] { typeof(GetProductListRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters0 = new Type[] { typeof(GetProductDetailRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters1 = new Type[] { typeof(GetProductCategoryListRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters2 = new Type[] { typeof(GetProductReviewListRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters3 = new Type[] { typeof(GetProductListRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters4 = new Type[] { typeof(GetProductDetailRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters5 = new Type[] { typeof(GetProductCategoryListRequestDTO), typeof(CancellationToken) };
        private static readonly Type[] ______typeParameters6 = new Type[] { typeof(GetProductReviewListRequestDTO), typeof(CancellationToken) };
    }
    
    [ExcludeFromCodeCoverage]
    [Preserve]
    [Obfuscation(Exclude=true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    partial class BraraRenApiClientIRewardsApi : IRewardsApi {
        
        private readonly IRequestBuilder requestBuilder;

        public HttpClient Client { get; }
        public BraraRenApiClientIRewardsApi(HttpClient client, IRequestBuilder requestBuilder) {
            Client = client;
            this.requestBuilder = requestBuilder;
        }




        public async Task<GetRewardsSummaryResponseDTO> GetRewardsSummary(GetRewardsSummaryRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("GetRewardsSummary", ______typeParameters);
            try {
                var ______result = ((Task<BraraRen.DTO.Rewards.GetRewardsSummaryResponseDTO>)______func(this.Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        public async Task<GetRewardsTransactionHistoryResponseDTO> GetRewardsTransactionHistory(GetRewardsTransactionHistoryRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("GetRewardsTransactionHistory", ______typeParameters0);
            try {
                var ______result = ((Task<BraraRen.DTO.Rewards.GetRewardsTransactionHistoryResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        public async Task<RequestLoyaltyAccountConfirmationResponseDTO> RequestLoyaltyAccountConfirmation(RequestLoyaltyAccountConfirmationRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("RequestLoyaltyAccountConfirmation", ______typeParameters1);
            try {
                var ______result = ((Task<BraraRen.DTO.Rewards.RequestLoyaltyAccountConfirmationResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        public async Task<ConfirmLoyaltyAccountResponseDTO> ConfirmLoyaltyAccount(ConfirmLoyaltyAccountRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("ConfirmLoyaltyAccount", ______typeParameters2);
            try {
                var ______result = ((Task<BraraRen.DTO.Rewards.ConfirmLoyaltyAccountResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }

        public async Task<LinkLoyaltyAccountResponseDTO> LinkLoyaltyAccount(LinkLoyaltyAccountRequestDTO @request, CancellationToken canceller)
        {
            var ______arguments = new object[] { @request, canceller };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("LinkLoyaltyAccount", ______typeParameters3);
            try {
                var ______result = ((Task<BraraRen.DTO.Rewards.LinkLoyaltyAccountResponseDTO>)______func(
                Client, ______arguments));
                return await ______result.ConfigureAwait(false); }
            catch(Exception ex)
            {
                throw ex;
            }


        }
    }
    
    }
}
