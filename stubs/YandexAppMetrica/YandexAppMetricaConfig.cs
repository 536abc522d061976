// Stand-in for the AppMetrica SDK's YandexAppMetricaConfig (global namespace): the SDK's settings, which the game
// only names in a delegate type, so it carries nothing here.
public struct YandexAppMetricaConfig
{
}
