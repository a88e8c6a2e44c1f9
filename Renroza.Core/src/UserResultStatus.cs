/*
 * A two-valued result status where Success is 0 and Error is 1.
 */
namespace Renroza.Core;

public enum UserResultStatus
{
    Success,
    Error
}
