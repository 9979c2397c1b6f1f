<%@ Page Language="C#" AutoEventWireup="false" Inherits="RalnoVia.BeyondTV.WebAdmin.EditJob" %>
<%@ Register TagPrefix="btv" Namespace="RalnoVia.BeyondTV.WebAdmin.Hosting" Assembly="WebAdmin" %>
<html>
<body id="_body" runat="server">
<form id="MainForm" runat="server">
  <asp:Panel ID="MessagePanel" runat="server" Visible="false"><asp:Label ID="MessageLabel" runat="server" /></asp:Panel>
  <table id="TitleTable" runat="server"><tr><td>
    <asp:Panel ID="NewJobTitlePanel" runat="server">Schedule a new recording</asp:Panel>
    <asp:Panel ID="EditJobTitlePanel" runat="server">Edit a recording</asp:Panel>
    <asp:Panel ID="TitleHeaderPanel" runat="server"><asp:Label ID="TitleHeaderLabel" runat="server" /></asp:Panel>
  </td></tr></table>
  <asp:Panel ID="EditJobPanel" runat="server">
  <table id="EditJobTable" runat="server">
    <tr><td>Title</td><td><asp:TextBox ID="TitleText" runat="server" /></td></tr>
    <tr><td>Description</td><td><btv:MultiLineTextBox ID="DescriptionText" runat="server" TextMode="MultiLine" /></td></tr>
    <tr><td>Genre</td><td><asp:ListBox ID="GenreBox" runat="server" Rows="1"><asp:ListItem Value="">None</asp:ListItem><asp:ListItem Value="Movie">Movie</asp:ListItem><asp:ListItem Value="News">News</asp:ListItem><asp:ListItem Value="Sports">Sports</asp:ListItem><asp:ListItem Value="Comedy">Comedy</asp:ListItem><asp:ListItem Value="Drama">Drama</asp:ListItem><asp:ListItem Value="Children">Children</asp:ListItem><asp:ListItem Value="Documentary">Documentary</asp:ListItem></asp:ListBox></td></tr>
    <tr><td>Repeat</td><td><asp:ListBox ID="ManualRepeatBox" runat="server" Rows="1" AutoPostBack="true" /><asp:Label ID="EPGRepeatLabel" runat="server" /></td></tr>
    <tr><td>Quality</td><td><asp:ListBox ID="QualityBox" runat="server" Rows="1" EnableViewState="false" /></td></tr>
    <tr><td>Video source</td><td><asp:ListBox ID="VideoSourceBox" runat="server" Rows="1" AutoPostBack="true" /></td></tr>
    <tr><td>Folder</td><td><asp:ListBox ID="VideoFolderBox" runat="server" Rows="1" EnableViewState="false" /></td></tr>
    <tr><td>Shows to keep</td><td><asp:ListBox ID="MaxNumberShowsBox" runat="server" Rows="1"><asp:ListItem Value="0">All</asp:ListItem><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem><asp:ListItem Value="10">10</asp:ListItem></asp:ListBox></td></tr>
    <tr><td>Keep until I delete it</td><td><asp:CheckBox ID="FixedCheckBox" runat="server" /></td></tr>
    <tr><td>SmartSkip</td><td><asp:ListBox ID="lbSmartSkip" runat="server" Rows="1" EnableViewState="false" />
      <asp:Panel ID="SmartSkipPanel" runat="server" Visible="false"><a id="SmartSkipUpgradeAnchor" runat="server">Upgrade to enable SmartSkip</a></asp:Panel></td></tr>
  </table>
  <asp:ListBox ID="SecurityLevelBox" runat="server" Visible="false" />
  <asp:Panel ID="NewJobPanel" runat="server">
  <table id="NewJobTable" runat="server">
    <tr><td>Channel</td><td><asp:ListBox ID="ChannelBox" runat="server" Rows="1" /></td></tr>
    <tr><td>Date</td><td><asp:ListBox ID="TargetStartMonthBox" runat="server" Rows="1" AutoPostBack="true"><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem><asp:ListItem Value="6">6</asp:ListItem><asp:ListItem Value="7">7</asp:ListItem><asp:ListItem Value="8">8</asp:ListItem><asp:ListItem Value="9">9</asp:ListItem><asp:ListItem Value="10">10</asp:ListItem><asp:ListItem Value="11">11</asp:ListItem><asp:ListItem Value="12">12</asp:ListItem></asp:ListBox>
      <asp:ListBox ID="TargetStartDateBox" runat="server" Rows="1" AutoPostBack="true"><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem><asp:ListItem Value="6">6</asp:ListItem><asp:ListItem Value="7">7</asp:ListItem><asp:ListItem Value="8">8</asp:ListItem><asp:ListItem Value="9">9</asp:ListItem><asp:ListItem Value="10">10</asp:ListItem><asp:ListItem Value="11">11</asp:ListItem><asp:ListItem Value="12">12</asp:ListItem><asp:ListItem Value="13">13</asp:ListItem><asp:ListItem Value="14">14</asp:ListItem><asp:ListItem Value="15">15</asp:ListItem><asp:ListItem Value="16">16</asp:ListItem><asp:ListItem Value="17">17</asp:ListItem><asp:ListItem Value="18">18</asp:ListItem><asp:ListItem Value="19">19</asp:ListItem><asp:ListItem Value="20">20</asp:ListItem><asp:ListItem Value="21">21</asp:ListItem><asp:ListItem Value="22">22</asp:ListItem><asp:ListItem Value="23">23</asp:ListItem><asp:ListItem Value="24">24</asp:ListItem><asp:ListItem Value="25">25</asp:ListItem><asp:ListItem Value="26">26</asp:ListItem><asp:ListItem Value="27">27</asp:ListItem><asp:ListItem Value="28">28</asp:ListItem><asp:ListItem Value="29">29</asp:ListItem><asp:ListItem Value="30">30</asp:ListItem><asp:ListItem Value="31">31</asp:ListItem></asp:ListBox>
      <asp:ListBox ID="TargetStartYearBox" runat="server" Rows="1" AutoPostBack="true" /></td></tr>
    <tr><td>Day of week</td><td><asp:ListBox ID="DayOfWeekBox" runat="server" Rows="1"><asp:ListItem Value="1">Monday</asp:ListItem><asp:ListItem Value="2">Tuesday</asp:ListItem><asp:ListItem Value="3">Wednesday</asp:ListItem><asp:ListItem Value="4">Thursday</asp:ListItem><asp:ListItem Value="5">Friday</asp:ListItem><asp:ListItem Value="6">Saturday</asp:ListItem><asp:ListItem Value="7">Sunday</asp:ListItem></asp:ListBox></td></tr>
    <tr><td>Start time</td><td><asp:ListBox ID="TimeHourBox" runat="server" Rows="1"><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem><asp:ListItem Value="6">6</asp:ListItem><asp:ListItem Value="7">7</asp:ListItem><asp:ListItem Value="8">8</asp:ListItem><asp:ListItem Value="9">9</asp:ListItem><asp:ListItem Value="10">10</asp:ListItem><asp:ListItem Value="11">11</asp:ListItem><asp:ListItem Value="12">12</asp:ListItem></asp:ListBox>
      <asp:ListBox ID="TimeMinuteBox" runat="server" Rows="1"><asp:ListItem Value="0">00</asp:ListItem><asp:ListItem Value="5">05</asp:ListItem><asp:ListItem Value="10">10</asp:ListItem><asp:ListItem Value="15">15</asp:ListItem><asp:ListItem Value="20">20</asp:ListItem><asp:ListItem Value="25">25</asp:ListItem><asp:ListItem Value="30">30</asp:ListItem><asp:ListItem Value="35">35</asp:ListItem><asp:ListItem Value="40">40</asp:ListItem><asp:ListItem Value="45">45</asp:ListItem><asp:ListItem Value="50">50</asp:ListItem><asp:ListItem Value="55">55</asp:ListItem></asp:ListBox>
      <asp:ListBox ID="TimeDayBox" runat="server" Rows="1"><asp:ListItem>AM</asp:ListItem><asp:ListItem>PM</asp:ListItem></asp:ListBox></td></tr>
    <tr><td>Length</td><td><asp:ListBox ID="LengthHourBox" runat="server" Rows="1"><asp:ListItem Value="0">0</asp:ListItem><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem><asp:ListItem Value="6">6</asp:ListItem><asp:ListItem Value="7">7</asp:ListItem><asp:ListItem Value="8">8</asp:ListItem><asp:ListItem Value="9">9</asp:ListItem><asp:ListItem Value="10">10</asp:ListItem><asp:ListItem Value="11">11</asp:ListItem><asp:ListItem Value="12">12</asp:ListItem></asp:ListBox> h
      <asp:ListBox ID="LengthMinuteBox" runat="server" Rows="1"><asp:ListItem Value="0">00</asp:ListItem><asp:ListItem Value="5">05</asp:ListItem><asp:ListItem Value="10">10</asp:ListItem><asp:ListItem Value="15">15</asp:ListItem><asp:ListItem Value="20">20</asp:ListItem><asp:ListItem Value="25">25</asp:ListItem><asp:ListItem Value="30">30</asp:ListItem><asp:ListItem Value="35">35</asp:ListItem><asp:ListItem Value="40">40</asp:ListItem><asp:ListItem Value="45">45</asp:ListItem><asp:ListItem Value="50">50</asp:ListItem><asp:ListItem Value="55">55</asp:ListItem></asp:ListBox> min</td></tr>
  </table>
  </asp:Panel>
  <table id="ShowSqueezeTable" runat="server">
    <tr><td>ShowSqueeze</td><td><asp:ListBox ID="ShowSqueezeBox" runat="server" Rows="1" AutoPostBack="true" EnableViewState="false" />
      <asp:Panel ID="ShowSqueezePanel" runat="server" Visible="false"><a id="ShowSqueezeUpgradeAnchor" runat="server">Upgrade to enable ShowSqueeze</a></asp:Panel>
      <asp:Panel ID="ShowSqueezeSettingsPanel" runat="server">
        Quality <asp:ListBox ID="ShowSqueezeQualityBox" runat="server" Rows="1" EnableViewState="false" />
        Folder <asp:ListBox ID="ShowSqueezeStoreBox" runat="server" Rows="1" EnableViewState="false" />
      </asp:Panel></td></tr>
  </table>
  </asp:Panel>
  <asp:Panel ID="Panel1" runat="server" Visible="false"><a id="UpgradeAnchor" runat="server"></a><a id="A1" runat="server"></a></asp:Panel>
  <table id="FooterTable" runat="server"><tr><td>
    <asp:Button ID="SubmitButton" runat="server" Text="Save" OnClick="SubmitButton_Click" />
    <asp:Button ID="ResetButton" runat="server" Text="Reset" OnClick="ResetButton_Click" />
  </td></tr></table>
</form>
</body>
</html>
