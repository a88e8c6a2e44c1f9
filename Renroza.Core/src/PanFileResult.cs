/*
 * Wraps the outcome of loading a pan file. The two failure constructors set an error text,
 * optionally with its exception, and the success constructor sets the PanFile value.
 */
namespace Renroza.Core;

public class PanFileResult : Result<PanFile>
{
    public PanFileResult(string error)
    {
        Error = error;
        IsSuccess = false;
    }
    
    public PanFileResult(Exception e, string error)
    {
        Error = error;
        Exception = e;
        IsSuccess = false;
    }

    public PanFileResult(PanFile panFile)
    {
        Value = panFile;
        IsSuccess = true;
    }
}
