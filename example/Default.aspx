<%@ Page Language="C#" ContentType="text/plain" %>
Greeting: <%= Resources.SharedResources.Greeting %>
Farewell: <%= Resources.SharedResources.Farewell %>
<% Resources.SharedResources.Culture = System.Globalization.CultureInfo.GetCultureInfo("fr-FR"); %>fr-FR Greeting: <%= Resources.SharedResources.Greeting %>
fr-FR Farewell: <%= Resources.SharedResources.Farewell %>
<% Resources.SharedResources.Culture = null; %>Portal 3 Greeting: <%= Resources.Portal3.SharedResources.Greeting %>
Errors Title: <%= Resources.Errors.Title %>
<% foreach (System.Type type in typeof(Resources.SharedResources).Assembly.GetTypes()) { %>Type: <%= type.FullName %>
<% } %>
