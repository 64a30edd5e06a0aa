// Stand-in for the Firebase SDK's namespaces: only imported by the game's scripts.
namespace Firebase
{
}

namespace Firebase.Messaging
{
}
