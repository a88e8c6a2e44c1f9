/*
 * Marks ApiClient calls whose response body the caller does not use.
 */
namespace Renroza.Services;

public class NoContent;
