/*
 * Keeps one lazily created shared instance that caches an XmlSerializer per type, so each
 * requested type builds its serializer once and later requests reuse it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DependDB.Util
{
  public class SerializerFactory
  {
    private static SerializerFactory _instance;

    private readonly IDictionary<Type, XmlSerializer> _serializers = new Dictionary<Type, XmlSerializer>();
    private readonly XmlSerializerFactory _factory = new XmlSerializerFactory();

    private SerializerFactory() { }

    public static SerializerFactory Instance
    {
      get
      {
        if (_instance == null)
        {
          _instance = new SerializerFactory();
        }
        return _instance;
      }
    }

    public XmlSerializer Create<T>()
    {
      return Create(typeof (T));
    }

    public XmlSerializer Create(Type type)
    {
      // The first request for a type builds and stores its serializer, and repeat calls return
      // that same object.
      if (!_serializers.ContainsKey(type))
      {
        _serializers.Add(type, _factory.CreateSerializer(type));
      }

      return _serializers[type];
    }
  }
}
