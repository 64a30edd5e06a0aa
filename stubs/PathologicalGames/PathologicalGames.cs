// Stand-in for the PathologicalGames (PoolManager) package: only imported by the game's scripts.
namespace PathologicalGames
{
}
