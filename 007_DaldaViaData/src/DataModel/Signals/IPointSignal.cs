namespace DaldaVia.Data.DataModel.Signals
{
    using System;

    /// <summary>
    /// A signal recorded at one point in time rather than over a span (see <see cref="IDuration"/>).
    /// </summary>
    [ModelEntityInterface]
    public interface IPointSignal
    {
        DateTime EventTime { get; set; }
    }
}
