/*
 * Contracts for two-way XML conversion, with or without a context; a true ConvertFromXML marks obj
 * non-null.
 */
using System.Diagnostics.CodeAnalysis;

#nullable disable

public interface IXMLFormat<T> : IXMLObject
{
    bool ConvertToXML(T obj);
    bool ConvertFromXML([NotNullWhen(true)] out T obj);
}

public interface IXMLFormat<ContextType, OutputType> : IXMLObject
{
    bool ConvertToXML(ContextType context, OutputType obj);
    bool ConvertFromXML(ContextType context, [NotNullWhen(true)] out OutputType obj);
}
