<%@ Page Language="C#" AutoEventWireup="true" Inherits="WebApplication1._default" %>
<%@ Register Assembly="WebDocViewerControl" Namespace="WebDocViewerControl" TagPrefix="cc1" %>
<!DOCTYPE html>
<html>
<head>
    <title>Web Document Viewer</title>
</head>
<body>
    <form id="form1" runat="server">
        <cc1:WebDocumentViewer ID="WebDocumentViewer1" runat="server" Width="100%" Height="700px" />
    </form>
</body>
</html>
