/*
 * Outcome codes for a format conversion, cast directly from the conversion process's exit code.
 */
namespace AutoMate.Importing
{
    public enum AML3ConversionResult
    {
        Success = 0, 
        UnknownError = 1, 
        FileDoesNotExist = 2, 
        OutputFileError = 3, 
        Failure = 4, 
        BadPassword = 5, 
        InvalidParameter = 6, 
        InvalidFormat = 7, 
        Canceled = 99
    }
}
