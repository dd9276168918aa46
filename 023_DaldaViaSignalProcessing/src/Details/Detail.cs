/*
 * Empty base type shared by RankingData, RankingTree, TimeSpanDetail and WordRankingData.
 */
namespace DaldaVia.SignalProcessing.Details
{
    public abstract class Detail
    {
    }
}
