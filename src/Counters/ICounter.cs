using System;

namespace ValviNia.Counters
{
    public interface ICounter
    {
        float Amount { get; }
        string Header { get; }
        event Action OnChange;
    }
}
