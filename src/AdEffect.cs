/*
 * Defines a base for timed effects that save their start and end times and run as an enumerator.
 * RunEffect calls StartEffect, yields null until DateTime.UtcNow passes EndDateTime, then calls
 * EndEffect, which raises OnEffectEnd. Times must be set through SetStartAndEndTimes or
 * FromStorage before RunEffect; with the default DateTime the wait loop is skipped and the effect
 * ends at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IXBERO.Storage;
 
public abstract class AdEffect : IStorable
{
    public delegate void EffectEventHandler(AdEffect effect);

    private const string StartTimeKey = "StartTime";
    private const string EndTimeKey = "EndTime";

    public DateTime StartDateTime { get; private set; }

    public DateTime EndDateTime { get; private set; }

    /// <summary>
    /// The comparison looks only at ticks and ignores DateTime.Kind, so end times must be given in
    /// UTC to line up with DateTime.UtcNow.
    /// </summary>
    public virtual bool HasEnded
    {
        get
        {
            return this.EndDateTime < DateTime.UtcNow;
        }
    }

    public event EffectEventHandler OnEffectEnd;

    private void FireOnEffectEnd()
    {
        if (this.OnEffectEnd != null)
        {
            this.OnEffectEnd(this);
        }
    }

    /// <summary>
    /// A missing key, or a value that is not a boxed long, leaves that time unchanged.
    /// </summary>
    public virtual void FromStorage(IDictionary<string, object> dict)
    {
        object value;
        if (dict.TryGetValue(StartTimeKey, out value) == true)
        {
            if (value is long)
            {
                this.StartDateTime = new DateTime((long)value);
            }
        }

        if (dict.TryGetValue(EndTimeKey, out value) == true)
        {
            if (value is long)
            {
                this.EndDateTime = new DateTime((long)value);
            }
        }
    }

    public virtual IDictionary<string, object> ToStorage()
    {
        IDictionary<string, object> dict = new Dictionary<string, object>();

        // Saved as raw ticks so FromStorage can rebuild them with new DateTime(long); the Kind is
        // not saved.
        dict.Add(StartTimeKey, this.StartDateTime.Ticks);
        dict.Add(EndTimeKey, this.EndDateTime.Ticks);

        return dict;
    }

    public void SetStartAndEndTimes(DateTime startTime, DateTime endTime)
    {
        this.StartDateTime = startTime;
        this.EndDateTime = endTime;
    }

    public virtual IEnumerator RunEffect()
    {
        this.StartEffect();

        // wait until the effect has ended
        while (this.EndDateTime > DateTime.UtcNow)
        {
            // Hands control back to whatever drives the enumerator, and checks the end time again
            // when resumed.
            yield return null;
        }

        this.EndEffect();
    }

    protected abstract void StartEffect();
    /// <summary>
    /// Overrides should call this base method, or OnEffectEnd never fires.
    /// </summary>
    protected virtual void EndEffect()
    {
        this.FireOnEffectEnd();
    }
}
