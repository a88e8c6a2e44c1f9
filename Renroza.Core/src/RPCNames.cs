/*
 * Holds RPC method names as constants whose string values match their identifiers.
 */
namespace Renroza.Core;

public static class RPCNames
{
    public const string ClientSubscriptionUpdated = "ClientSubscriptionUpdated";
}
