// Stand-in for the framework's client script: the functions that the screen's pages call.

// Opens the preview document in the page, through the printable-document handler.
function llViewer(printer, uid, fileUrl) {
    if (fileUrl == '') return;
    var frame = document.createElement('iframe');
    frame.id = 'ZZDocViewer';
    frame.style.cssText = 'width:100%;height:70vh';
    frame.src = '../UPl/PrintableDocument.ashx?Txt_UID_CODE=' + uid + '&Txt_FileURL=' + fileUrl;
    document.body.appendChild(frame);
}

// Fits the file viewer's document to the window.
function ZZXWindow() {
    document.getElementById('ZZDocViewer').style.height = (window.innerHeight - 10) + 'px';
}

// Refreshes a field from the host's lookup (XREF) or view (VIEW) screen, which this site doesn't have.
function RefreshData(code, kind, field) {
}
