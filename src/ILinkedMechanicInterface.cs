/// <summary>
/// Contract for mechanics that run with a time, take a timer and reset to default.
/// </summary>
public interface ILinkedMechanicInterface
{
    void ExecuteMechanic(bool toggleAfterShoot, float time);

    void SetTimer(float time);

    void GoDefaultState();
}
