// Namespaces the enemy scripts name in their usings; nothing is declared in them.
namespace Enemy {
}
namespace GameData {
}
