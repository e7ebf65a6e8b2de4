using System;
using System.Runtime.Serialization;

/// <summary>
/// Resolves the "$type" names of the game's JSON (for example the obstacle behaviour descriptions in
/// the map data) by their plain class name, and writes plain class names.
/// </summary>
public class JsonSerializationBinder : SerializationBinder
{
    public static readonly JsonSerializationBinder Instance = new JsonSerializationBinder();

    public override Type BindToType(string assemblyName, string typeName)
    {
        var type = typeof(JsonSerializationBinder).Assembly.GetType(typeName);
        if (type == null && !string.IsNullOrEmpty(assemblyName))
            type = Type.GetType(typeName + ", " + assemblyName);
        if (type == null)
            type = Type.GetType(typeName);
        if (type == null)
            throw new SerializationException("Unknown type in JSON: " + typeName);
        return type;
    }

    public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
    {
        if (serializedType.Assembly == typeof(JsonSerializationBinder).Assembly)
        {
            assemblyName = null;
            typeName = serializedType.FullName;
        }
        else
        {
            assemblyName = serializedType.Assembly.GetName().Name;
            typeName = serializedType.FullName;
        }
    }
}
