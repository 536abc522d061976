/// <summary>
/// A handler signature that receives a YandexAppMetricaConfig instance.
/// </summary>
public delegate void ConfigUpdateHandler(YandexAppMetricaConfig config);
