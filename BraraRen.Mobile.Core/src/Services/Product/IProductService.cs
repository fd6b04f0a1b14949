namespace BraraRen.Mobile.Core.Services.Product
{
	/// <summary>
	/// All product queries go straight to the network; none of these methods have a cached variant.
	/// </summary>
	public interface IProductService
	{
		/// <summary>
		/// Returns a list of products based on the given search criteria. Products
		/// only given are those that are available at the target store by the user,
		/// or that they could see if they logged in, but those that cannot be seen
		/// by the user are not included.
		/// </summary>
		Task<GetProductListResponseDTO> GetProductList(GetProductListRequestDTO request, CancellationToken canceller = default);

		/// <summary>
		/// Given a product ID, get it's detailed information including store nodes,
		/// product categories, images, ingredients, medication details, FactFinder
		/// records, suggestions, and more. Some details may be missing if you are not
		/// logged in and request a prescription product or something. If the request
		/// fails, a null value is returned.
		/// </summary>
		Task<GetProductDetailResponseDTO> GetProductDetail(GetProductDetailRequestDTO request, CancellationToken canceller);

		/// <summary>
		/// Given a product category code, retrieve the detailed category structure
		/// including subcategories, facets and other search information.
		/// </summary>
		Task<GetProductCategoryListResponseDTO> GetProductCategoryList(GetProductCategoryListRequestDTO request, CancellationToken canceller = default);

		/// <summary>
		/// Given a product ID, get reviews for that product.
		/// </summary>
		Task<GetProductReviewListResponseDTO> GetProductReviewList(GetProductReviewListRequestDTO request, CancellationToken canceller = default);
	}
}
