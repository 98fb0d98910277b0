using UnityEngine;

/// <summary>
/// The totals of one island, summed from its buildings as they are built, upgraded, connected or
/// demolished (so they are not saved: loading the buildings adds them again). Housing and
/// Population come from residential buildings, Jobs and Employees from commercial ones, Happiness
/// from community buildings, Transport from unlock buildings.
/// </summary>
public class IslandState : MonoBehaviour
{
    public delegate void ValuesChangedHandler(IslandState islandState);

    public event ValuesChangedHandler ValuesChangedEvent;

    public int Happiness { get; private set; }

    public int Housing { get; private set; }

    public int Population { get; private set; }

    public int Jobs { get; private set; }

    public int Employees { get; private set; }

    public int Transport { get; private set; }

    public void AddHappiness(int amount)
    {
        Happiness += amount;
        FireValuesChanged();
    }

    public void AddHousing(int amount)
    {
        Housing += amount;
        FireValuesChanged();
    }

    public void AddPopulation(int amount)
    {
        Population += amount;
        FireValuesChanged();
    }

    public void AddJobs(int amount)
    {
        Jobs += amount;
        FireValuesChanged();
    }

    public void AddEmployees(int amount)
    {
        Employees += amount;
        FireValuesChanged();
    }

    public void AddTransport(int amount)
    {
        Transport += amount;
        FireValuesChanged();
    }

    private void FireValuesChanged()
    {
        if (ValuesChangedEvent != null)
        {
            ValuesChangedEvent(this);
        }
    }
}
