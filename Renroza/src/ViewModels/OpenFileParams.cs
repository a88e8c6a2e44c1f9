/*
 * Declares OpenFileParams, an empty class with no members or behavior.
 */
using Renroza.Core;

namespace Renroza.ViewModels;

public class OpenFileParams()
{

}
