/*
 * Context descriptor carrying raw XML text. It reports its type as XML whatever the text holds.
 */
using UnityEngine;

public class XMLContextDescriptor : IContextDescriptor
{
    private string _xml;

    public string xml
    {
        get
        {
            return _xml;
        }

        set
        {
            _xml = value;
        }
    }

    public ContextDescriptorTypes type
    {
        get
        {
            return ContextDescriptorTypes.XML;
        }
    }
}
