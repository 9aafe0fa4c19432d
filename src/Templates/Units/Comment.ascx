<%@ Control Language="C#" AutoEventWireup="false" Inherits="EPiServer.Municipality.Templates.Units.Comment" %>
<div id="comment">
  <h2><%= Translate("/municipality/units/comment/heading") %></h2>
  <asp:Literal ID="CommentFormErrors" runat="server" />
  <asp:Literal ID="CommentFormMessage" runat="server" />
  <asp:PlaceHolder ID="CommentFormPlaceHolder" runat="server">
    <fieldset>
      <p><label for="creator"><%= Translate("/municipality/units/comment/name") %></label>
        <input type="text" id="creator" name="creator" value="<%= Server.HtmlEncode(CreatorValue) %>" /></p>
      <p><label for="email"><%= Translate("/municipality/units/comment/email") %></label>
        <input type="text" id="email" name="email" value="<%= Server.HtmlEncode(EmailValue) %>" /></p>
      <p><label for="commenttext"><%= Translate("/municipality/units/comment/comment") %></label>
        <textarea id="commenttext" name="comment" rows="5" cols="40"><%= Server.HtmlEncode(CommentValue) %></textarea></p>
      <p><label for="uniquekey"><%= Translate("/municipality/units/comment/checksum") %> <strong class="captcha"><%= UniqueKey %></strong></label>
        <input type="text" id="uniquekey" name="uniquekey" />
        <input type="hidden" name="checksum" value="<%= CheckSum %>" /></p>
      <p><input type="submit" name="save" value="<%= Translate("/municipality/units/comment/save") %>" />
        <input type="submit" name="cancel" value="<%= Translate("/municipality/units/comment/cancel") %>" /></p>
    </fieldset>
  </asp:PlaceHolder>
</div>
