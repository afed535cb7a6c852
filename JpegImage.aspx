<%@ Page Language="C#" AutoEventWireup="true" CodeFile="JpegImage.aspx.cs" Inherits="JpegImage" %>
