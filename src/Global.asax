<%@ Application Codebehind="CreativeMetadata/Global.asax.cs" Inherits="Bratevik.WebApi.CreativeMetadata.WebApiApplication" Language="C#" %>
