/*
 * Checks that ProductService turns a failed product detail request into a null result. The fake
 * API's GetProductDetail throws an HttpRequestException, and the fake factory hands that API to
 * the service.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using BraraRen.ApiClient;
using BraraRen.DTO.Product;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.Cache;
using BraraRen.Mobile.Core.Services.Product;
using Serilog;

namespace BraraRen.Tests.Services.Product;

public class ProductServiceTests
{
    [Fact]
    public async Task A_failed_detail_request_gives_null()
    {
        var api = Fake<IProductApi>.Create()
            .On(nameof(IProductApi.GetProductDetail), _ => Task.FromException<GetProductDetailResponseDTO>(new HttpRequestException("server error")));
        // get_Api is the accessor name behind the factory's Api property, so reading Api returns
        // the throwing fake.
        var factory = Fake<IRefitApiFactory<IProductApi>>.Create().On("get_Api", _ => api.Object);
        var service = new ProductService(new Lazy<ILogger>(() => Serilog.Core.Logger.None),
            new Lazy<ICache>(() => null), new Lazy<IRefitApiFactory<IProductApi>>(() => factory.Object));

        Assert.Null(await service.GetProductDetail(new GetProductDetailRequestDTO { ProductId = "p1" }, default));
    }
}
