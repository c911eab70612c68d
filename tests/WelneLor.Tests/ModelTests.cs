/*
 * Checks how OrderStatus reads and writes JSON and how it looks statuses up. Also checks how
 * TordaVanApiClient behaves when built directly around an HttpClient, with GatewayHandler from
 * TestHost.cs capturing the request and giving a fixed answer.
 */
using System.Net;
using System.Text.Json;
using WelneLor.Models;
using WelneLor.Services;

namespace WelneLor.Tests;

public class ModelTests
{
    [Fact]
    public void OrderStatusReadsAnyCaseWritesWhatItReadsAndIsLookedUp()
    {
        // Property names in any case and a lower-case code must read; writing gives camelCase
        // names and the code in upper case, and FromCode matches regardless of case.
        var status = JsonSerializer.Deserialize<OrderStatus>("""{"ID":3,"Code":"confirmed","NAME":"Confirmed"}""");

        string json = JsonSerializer.Serialize(status);

        Assert.Equal(OrderStatus.Confirmed, status);
        Assert.Equal("""{"id":3,"code":"CONFIRMED","name":"Confirmed"}""", json);
        Assert.Equal(status, JsonSerializer.Deserialize<OrderStatus>(json));
        Assert.Equal(OrderStatus.Confirmed, OrderStatus.FromCode("Confirmed"));
        Assert.Equal(OrderStatus.Confirmed, OrderStatus.FromId(3));
        Assert.Null(OrderStatus.FromCode("PAID"));
        Assert.Null(OrderStatus.FromId(7));
    }

    /// <summary>
    /// Id 3 is a known status, yet PAID must still fail, so the code is checked; a missing name or
    /// a bare string also fails.
    /// </summary>
    [Theory]
    [InlineData("""{"id":3,"code":"PAID","name":"Paid"}""")]
    [InlineData("""{"id":3,"code":"CONFIRMED"}""")]
    [InlineData("\"CONFIRMED\"")]
    public void OrderStatusRejectsUnknownCodeMissingNameOrNoObject(string json)
    {
        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<OrderStatus>(json));
    }

    [Fact]
    public async Task ApiClientOnItsOwnSendsTheCallsTokenOnThatRequestAndReadsAnErrorWithoutList()
    {
        var gateway = new GatewayHandler(HttpStatusCode.BadRequest, """{"title":"Bad Request"}""");
        var httpClient = new HttpClient(gateway) { BaseAddress = new Uri("http://gateway.test") };
        using var client = new TordaVanApiClient(httpClient);

        var response = await client.CreateOrderAsync("call-token", new OrderRequest { Currency = "RUB", Amount = 10m });

        Assert.Equal("http://gateway.test/api/Orders", gateway.Request!.RequestUri!.ToString());
        Assert.Equal("Bearer call-token", gateway.Request.Headers.Authorization!.ToString());
        // The token rides on the request alone, not on the client's default headers, which later
        // calls would also send.
        Assert.Null(httpClient.DefaultRequestHeaders.Authorization);
        Assert.Null(response.Result);
        Assert.Equal("Api.Error", response.ErrorCode);
        Assert.Equal("""{"title":"Bad Request"}""", response.RawResponse);
    }
}
