/*
 * Writes any serializable object graph to a file with BinaryFormatter and reads it back. Both
 * paths first set the same Mono environment variable and install VersionDeserializationBinder, so
 * type lookup ignores the assembly version recorded in the file.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class EasySerializer
{
    public static void SerializeObjectToFile(object serializableObject, string filePath)
    {
        SetEnvironmentVariables();

        // FileMode.Create truncates an existing file, so each save fully replaces the previous
        // one.
        using (Stream stream = File.Open(filePath, FileMode.Create))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new VersionDeserializationBinder();
            formatter.Serialize(stream, serializableObject);
        }
    }

    public static object DeserializeObjectFromFile(string filePath)
    {
        // A missing file yields null rather than an exception, and the catch below covers the file
        // vanishing between this check and the open; other errors, such as unreadable content,
        // reach the caller.
        if (!File.Exists(filePath))
        {
            return null;
        }

        SetEnvironmentVariables();

        Stream    stream    = null;

        try
        {
            stream = File.Open(filePath, FileMode.Open);
        }
        catch (FileNotFoundException)
        {
            return null;
        }

        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Binder = new VersionDeserializationBinder();

        using (stream)
        {
            return formatter.Deserialize(stream);
        }
    }

    private static void SetEnvironmentVariables()
    {
        System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
    }
}
