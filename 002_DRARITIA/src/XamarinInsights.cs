/*
 * Holds one public constant: the API key string for Xamarin Insights.
 */
namespace DRARITIA
{
    class XamarinInsights
    {
        public const string ApiKey = "YOUR_XAMARIN_INSIGHTS_API_KEY";
    }
}
