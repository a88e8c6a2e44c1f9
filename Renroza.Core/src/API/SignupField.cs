/*
 * Enumerates the signup inputs display name, email and password, plus General.
 */
namespace Renroza.Core.API;

public enum SignupField
{   
    DisplayName,
    Email,
    Password,
    General
};
