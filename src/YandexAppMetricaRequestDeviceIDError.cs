/// <summary>
/// Device ID request failure reasons. UNKNOWN is zero, so it is the default.
/// </summary>
public enum YandexAppMetricaRequestDeviceIDError
{
    UNKNOWN,
    NETWORK,
    INVALID_RESPONSE,
};
