/*
 * Serves product list, detail, category and review lookups by passing each request to a lazily
 * created API client. The constructor only stores the cache and API factory wrappers; Lazy creates
 * each of them on the first access to Cache or ProductApi. No method keeps state between calls, so
 * the lookups can be called in any order.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.ApiClient;
using BraraRen.DTO.Product;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.Cache;
using Serilog;

namespace BraraRen.Mobile.Core.Services.Product
{
	public class ProductService : ServiceBase<ProductService>, IProductService
	{
		private readonly Lazy<ICache> _cacheFactory;
		private readonly Lazy<IRefitApiFactory<IProductApi>> _productApiFactory;

		public ICache Cache => _cacheFactory.Value;
		/// <summary>
		/// Each access reads Api again from the factory, which Lazy creates once on first use.
		/// </summary>
		public IProductApi ProductApi => _productApiFactory.Value.Api;

		public ProductService(Lazy<ILogger> loggerFactory,
			Lazy<ICache> cacheFactory,
			Lazy<IRefitApiFactory<IProductApi>> productApiFactory) : base(loggerFactory)
		{
			_cacheFactory = cacheFactory;
			_productApiFactory = productApiFactory;
		}
		/// <summary>
		/// Calls go straight to the API with no caching. Only the detail call catches, so errors
		/// and cancellation of the others reach the caller unchanged.
		/// </summary>
		public Task<GetProductListResponseDTO> GetProductList(GetProductListRequestDTO request, CancellationToken canceller)
		{
			return ProductApi.GetProductList(request, canceller);
		}
		public async Task<GetProductDetailResponseDTO> GetProductDetail(GetProductDetailRequestDTO request, CancellationToken canceller)
		{
			try
			{
				// The await must sit inside the try, so that a fault in the returned task is
				// caught here and turned into null.
				return await ProductApi.GetProductDetail(request, canceller);
			}
			catch (Exception e)
			{
				// The interface promises null for a failed request.
				Logger.Error(e, "Error getting product detail");
				return null;
			}
		}
		/// <summary>
		/// Unlike the list and detail calls, the category and review calls let callers omit the
		/// token, which then defaults to none.
		/// </summary>
		public Task<GetProductCategoryListResponseDTO> GetProductCategoryList(GetProductCategoryListRequestDTO request, CancellationToken canceller = default)
		{
			return ProductApi.GetProductCategoryList(request, canceller);
		}

		public Task<GetProductReviewListResponseDTO> GetProductReviewList(GetProductReviewListRequestDTO request, CancellationToken canceller = default)
		{
			return ProductApi.GetProductReviewList(request, canceller);
		}

	}
}
