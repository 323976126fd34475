/*
 * Wraps a caught exception so it can be passed wherever an IError is taken.
 */
using System;

namespace DallaVo.Error
{
  public class ExceptionError : IError
  {
    private readonly Exception exception;

    public void Log()
    {
    }

    public ExceptionError(Exception exception)
    {
      this.exception = exception;
    }
  }
}
