/// <summary>
/// This interface is used as definition of the OnPhotonSerializeView callback.
/// </summary>
/// <remarks>
/// Implement this interface in any MonoBehaviour to make it an observable view.
/// </remarks>
public interface IPunObservable
{
    /// <summary>
    /// The owner writes to the stream and others read from it. Read fields in exactly the order
    /// they were written.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
