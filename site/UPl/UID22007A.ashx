<%@ WebHandler Language="C#" Class="Ixlelin.UserPanel.UID22007AUI" %>
