// Stand-in for the Upsight SDK: WatchAdsButton only imports its namespace (src's own
// UpsightContentRequester does the placement requests).
namespace UpsightSDK
{
}
