<%@ WebHandler Language="C#" Class="Ixlelin.Framework.UI.PrintableDocumentHandler" %>
