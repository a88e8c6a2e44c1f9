/*
 * Roles are stored in a byte, with User as 0 and Admin as 1.
 */
namespace Renroza.Core;

public enum UserRole : byte
{
    User,
    Admin
}
