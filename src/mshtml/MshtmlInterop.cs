/*
 * Declares local definitions of the MSHTML COM interfaces and the one delegate that the reader
 * uses. With them it can read a document's script object, body and root element, an element's id,
 * style overflow and scroll sizes, and handle document context-menu events. TypeIdentifier marks
 * each one as a type-equivalent embedded type, so it matches the real MSHTML type with the same
 * identity. Every member is bound by its DispId and every interface by its Guid. Those numbers
 * must match the COM definitions exactly.
 */
namespace mshtml
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    #region interface IHTMLStyle
    /// <summary>
    /// overflow is marshalled as a BSTR in both directions.
    /// </summary>
    [ComImport, Guid("3050F25E-98B5-11CF-BB82-00AA00BDCE0B"), TypeIdentifier]
    public interface IHTMLStyle
    {
        [DispId(-2147413102)]
        string overflow { [MethodImpl(MethodImplOptions.InternalCall), DispId(-2147413102)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(-2147413102)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
    }
    #endregion

    #region interface IHTMLElement2
    /// <summary>
    /// scrollHeight and scrollWidth are read-only integer sizes of the element's scrollable
    /// content.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("3050F434-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLElement2
    {
        [DispId(-2147417055)]
        int scrollHeight { [MethodImpl(MethodImplOptions.InternalCall), DispId(-2147417055)] get; }
        [DispId(-2147417054)]
        int scrollWidth { [MethodImpl(MethodImplOptions.InternalCall), DispId(-2147417054)] get; }
    }
    #endregion

    #region interface IHTMLElement
    [ComImport, TypeIdentifier, Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLElement
    {
        [DispId(-2147417110)]
        string id { [MethodImpl(MethodImplOptions.InternalCall), DispId(-2147417110)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(-2147417110)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// The style getter returns an interface pointer wrapped as IHTMLStyle.
        /// </summary>
        [DispId(-2147418038)]
        IHTMLStyle style { [MethodImpl(MethodImplOptions.InternalCall), DispId(-2147418038)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
    #endregion

    #region interface HTMLDocumentEvents2_Event
    /// <summary>
    /// ComEventInterface maps the oncontextmenu event onto the HTMLDocumentEvents2 source
    /// interface, so handlers can be attached with +=.
    /// </summary>
    [ComEventInterface(typeof(HTMLDocumentEvents2), typeof(HTMLDocumentEvents2)), TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "mshtml.HTMLDocumentEvents2_Event")]
    public interface HTMLDocumentEvents2_Event
    {
        event HTMLDocumentEvents2_oncontextmenuEventHandler oncontextmenu;
    }
    #endregion

    #region delegate HTMLDocumentEvents2_oncontextmenuEventHandler
    /// <summary>
    /// The handler's bool return value is passed back to MSHTML as the event's result.
    /// </summary>
    [TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "mshtml.HTMLDocumentEvents2_oncontextmenuEventHandler")]
    public delegate bool HTMLDocumentEvents2_oncontextmenuEventHandler([In, MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
    #endregion

    #region interface IHTMLEventObj
    /// <summary>
    /// srcElement is the element on which the event started.
    /// </summary>
    [ComImport, Guid("3050F32D-98B5-11CF-BB82-00AA00BDCE0B"), TypeIdentifier]
    public interface IHTMLEventObj
    {
        [DispId(1001)]
        IHTMLElement srcElement { [MethodImpl(MethodImplOptions.InternalCall), DispId(1001)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
    #endregion

    #region interface HTMLDocumentEvents2
    /// <summary>
    /// Being an IDispatch interface, events arrive through Invoke with DispId 1023.
    /// </summary>
    [TypeIdentifier, ComImport, Guid("3050F613-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLDocumentEvents2
    {
        /// <summary>
        /// PreserveSig keeps the bool as the real return value instead of mapping it through an
        /// HRESULT.
        /// </summary>
        [DispId(1023), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool oncontextmenu([In, MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
    }
    #endregion

    #region interface IHTMLDocument
    [ComImport, TypeIdentifier, Guid("626FC520-A41E-11CF-A731-00A0C9082637")]
    public interface IHTMLDocument
    {
        /// <summary>
        /// Script is returned as IDispatch, so callers reach it through late binding.
        /// </summary>
        [DispId(1001)]
        object Script { [MethodImpl(MethodImplOptions.InternalCall), DispId(1001)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
    }
    #endregion

    #region interface IHTMLDocument2
    /// <summary>
    /// Inherits Script from IHTMLDocument and adds the body element.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("332C4425-26CB-11D0-B483-00C04FD90119")]
    public interface IHTMLDocument2 : IHTMLDocument
    {
        [DispId(1004)]
        IHTMLElement body { [MethodImpl(MethodImplOptions.InternalCall), DispId(1004)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
    #endregion

    #region interface IHTMLDocument3
    [ComImport, Guid("3050F485-98B5-11CF-BB82-00AA00BDCE0B"), TypeIdentifier]
    public interface IHTMLDocument3
    {
        /// <summary>
        /// documentElement is the document's root element, as opposed to body.
        /// </summary>
        [DispId(1075)]
        IHTMLElement documentElement { [MethodImpl(MethodImplOptions.InternalCall), DispId(1075)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
    #endregion
}
