/*
 * Joins the ToString output of the exception and of every InnerException below it, one after
 * another, each ending with a line break.
 */
using System;
using System.Text;

namespace WelneLio.Common
{
    public static class ExceptionExtensions
    {
        public static string ToStringRecursive(this Exception exception)
        {
            var sb = new StringBuilder();
            for (var ex = exception; ex != null; ex = ex.InnerException)
            {
                sb.AppendLine(ex.ToString());
            }
            return sb.ToString();
        }
    }
}
