namespace DaldaVia.Data.DataModel
{
    using System;

    /// <summary>
    /// A time span; also implemented by entities through ModelEntityInterface.
    /// </summary>
    [ModelEntityInterface]
    public interface IDuration
    {
        DateTime BeginTime { get; set; }

        DateTime EndTime { get; set; }

        decimal? DurationInHours { get; }
    }
}
