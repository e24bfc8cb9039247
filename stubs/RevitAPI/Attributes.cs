// 替身: Revit API 的特性 (Autodesk.Revit.Attributes) 与异常 (Autodesk.Revit.Exceptions)
namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Automatic, Manual, ReadOnly }
    public enum RegenerationOption { Manual, Automatic }
    public enum JournalingMode { NoCommandData, UsingCommandData }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class TransactionAttribute : System.Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; }
    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class RegenerationAttribute : System.Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { Option = option; }
        public RegenerationOption Option { get; }
    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class JournalingAttribute : System.Attribute
    {
        public JournalingAttribute(JournalingMode mode) { Mode = mode; }
        public JournalingMode Mode { get; }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class ApplicationException : System.ApplicationException { public ApplicationException(string s) : base(s) { } }
    public class ArgumentException : ApplicationException { public ArgumentException(string s) : base(s) { } }
    public class ArgumentNullException : ArgumentException { public ArgumentNullException(string s) : base(s) { } }
    public class ArgumentsInconsistentException : ArgumentException { public ArgumentsInconsistentException(string s) : base(s) { } }
    public class InvalidOperationException : ApplicationException { public InvalidOperationException(string s) : base(s) { } }
    public class ModificationOutsideTransactionException : InvalidOperationException
    {
        public ModificationOutsideTransactionException() : base("Attempt to modify the model outside of transaction.") { }
    }
    // Esc 或空的拾取队列
    public class OperationCanceledException : ApplicationException
    {
        public OperationCanceledException() : base("The user aborted the pick operation.") { }
    }
}
