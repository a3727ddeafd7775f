<%@ Page Language="C#" MasterPageFile="~/App-GalmetraMaster.master" AutoEventWireup="true" CodeBehind="Services.aspx.cs" Inherits="App_Galmetra.Services" Title="App-Galmetra Settings" %>
<%@ Register TagPrefix="uc" TagName="TracingLevel" Src="~/TracingLevel.ascx" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder2" runat="server">
	<asp:UpdatePanel ID="UpdatePanelBroadcaster" runat="server"><ContentTemplate>
		<h3>Settings</h3>
		<asp:Label ID="errorMessage" runat="server" ForeColor="Red" />
		<ComponentArt:TabStrip ID="Tabs" runat="server" MultiPageId="BroadcasterTabStrip">
			<Tabs>
				<ComponentArt:TabStripTab Text="Settings" />
				<ComponentArt:TabStripTab Text="Soft Keys" />
				<ComponentArt:TabStripTab Text="Web Directory" />
				<ComponentArt:TabStripTab Text="CUCM Clusters" />
				<ComponentArt:TabStripTab Text="LDAP Sources" />
				<ComponentArt:TabStripTab Text="Password" />
				<ComponentArt:TabStripTab Text="Email" />
				<ComponentArt:TabStripTab Text="Logging" />
			</Tabs>
		</ComponentArt:TabStrip>
		<ComponentArt:MultiPage ID="BroadcasterTabStrip" runat="server">
			<ComponentArt:PageView ID="Settings" runat="server">
				<asp:Panel ID="firstNumPanel" runat="server">
					<table>
						<tr><th>Label</th><th>Prefix / transform</th><th>Cross-cluster prefix</th><th>Keep last digits (0 = all)</th></tr>
						<tr><td><asp:TextBox ID="officeLabel" runat="server" /></td><td><asp:TextBox ID="officePrefix" runat="server" /></td><td><asp:CheckBox ID="useCrossClusterPrefixing1CheckBox" runat="server" /></td><td><asp:TextBox ID="numDigits1TextBox" runat="server" /></td></tr>
						<tr><td><asp:TextBox ID="mobileLabel" runat="server" /></td><td><asp:TextBox ID="mobilePrefix" runat="server" /></td><td><asp:CheckBox ID="useCrossClusterPrefixing2CheckBox" runat="server" /></td><td><asp:TextBox ID="numDigits2TextBox" runat="server" /></td></tr>
						<tr><td><asp:TextBox ID="otherLabel" runat="server" /></td><td><asp:TextBox ID="otherPrefix" runat="server" /></td><td><asp:CheckBox ID="useCrossClusterPrefixing3CheckBox" runat="server" /></td><td><asp:TextBox ID="numDigits3TextBox" runat="server" /></td></tr>
					</table>
					Replace "+" with <asp:TextBox ID="plusReplacement" runat="server" />
				</asp:Panel>
				<ajaxToolkit:RoundedCornersExtender ID="RoundedCornersExtender3" runat="server" TargetControlID="firstNumPanel" />
				<p>
					<asp:CheckBox ID="predictiveCheckBox" runat="server" Text="Predictive directory" /><br />
					<asp:CheckBox ID="modeToggleCheckBox" runat="server" Text="Predictive/non-predictive soft key" /><br />
					<asp:CheckBox ID="showDetailsCheckBox" runat="server" Text="Details soft key" /><br />
					<asp:CheckBox ID="showLocationCheckBox" runat="server" Text="Show location details" /><br />
					<asp:CheckBox ID="showSiteSearchCheckBox" runat="server" Text="Site search soft key" /><br />
					<asp:CheckBox ID="showSiteMenuItem" runat="server" Text="Sites menu item" /><br />
					<asp:CheckBox ID="importInactiveUsers" runat="server" Text="Import inactive users" />
				</p>
				<asp:Panel ID="searchKeyPanel" runat="server">
					<asp:CheckBox ID="localCheckBox" runat="server" Text="Local search soft key" />
					<asp:CheckBox ID="countryCheckBox" runat="server" Text="Country search soft key" /><br />
					<asp:Label ID="localMenuLabel" runat="server" Text="Local menu item" /> <asp:CheckBox ID="localMenuCheckBox" runat="server" />
					<asp:Label ID="countryMenuLabel" runat="server" Text="Country menu item" /> <asp:CheckBox ID="countryMenuCheckBox" runat="server" />
					<asp:Label ID="filterColumnLabel" runat="server" />
				</asp:Panel>
				<ajaxToolkit:RoundedCornersExtender ID="RoundedCornersExtender5" runat="server" TargetControlID="searchKeyPanel" />
				<asp:Panel ID="siteCodeFilterPanel" runat="server">
					Site code from
					<asp:CheckBox ID="ouCheckBox" runat="server" Text="OU" AutoPostBack="true" OnCheckedChanged="ouCheckedChanged" />
					<asp:CheckBox ID="cnCheckBox" runat="server" Text="CN" AutoPostBack="true" OnCheckedChanged="cnCheckedChanged" />
					<asp:CheckBox ID="dcCheckBox" runat="server" Text="DC" AutoPostBack="true" OnCheckedChanged="dcCheckedChanged" />
				</asp:Panel>
				<ajaxToolkit:RoundedCornersExtender ID="RoundedCornersExtender4" runat="server" TargetControlID="siteCodeFilterPanel" />
				<a id="saveButton" runat="server" onserverclick="savePrefixes_Click"><img id="save" runat="server" src="images/save.png" alt="" />Save</a> |
				<a id="refreshPhonesButton" runat="server" onserverclick="refreshCmDataClick"><img id="refreshPhones" runat="server" src="images/refresh.png" alt="" />Refresh phones and users now</a>
			</ComponentArt:PageView>
			<ComponentArt:PageView ID="SoftKeysPageView" runat="server">
				<table>
					<tr><td>Predictive</td><td><asp:TextBox ID="predictSoftKeyText" runat="server" /></td></tr>
					<tr><td>Non-predictive</td><td><asp:TextBox ID="nonPredictSoftKeyText" runat="server" /></td></tr>
					<tr><td>Site search</td><td><asp:TextBox ID="siteSearchSoftKeyText" runat="server" /></td></tr>
					<tr><td>Local search</td><td><asp:TextBox ID="localSearchSoftKeyText" runat="server" /></td></tr>
					<tr><td>Country search</td><td><asp:TextBox ID="countrySearchSoftKeyText" runat="server" /></td></tr>
					<tr><td>Submit</td><td><asp:TextBox ID="submitSoftKeyText" runat="server" /></td></tr>
					<tr><td>Details</td><td><asp:TextBox ID="detailsSoftKeyText" runat="server" /></td></tr>
					<tr><td>Site search menu item</td><td><asp:TextBox ID="siteSearchMenuItemText" runat="server" /></td></tr>
				</table>
				<asp:ListBox ID="customDirSoftKeyOrder" runat="server" Visible="false" />
				<asp:Button ID="moveUp" runat="server" Text="Up" Visible="false" />
				<asp:Button ID="moveDown" runat="server" Text="Down" Visible="false" />
				<a id="saveSoftKeysButton" runat="server" onserverclick="saveSoftKeys_Click"><img id="saveSoftKeys" runat="server" src="images/save.png" alt="" />Save</a>
			</ComponentArt:PageView>
			<ComponentArt:PageView ID="Browser" runat="server">
				Fields shown in the web directory:<br />
				<asp:CheckBox ID="telephoneNumberCheckBox" runat="server" Text="Telephone" />
				<asp:CheckBox ID="ipPhoneCheckBox" runat="server" Text="IP phone" />
				<asp:CheckBox ID="mobileCheckBox" runat="server" Text="Mobile" />
				<asp:CheckBox ID="homePhoneCheckBox" runat="server" Text="Home phone" />
				<asp:CheckBox ID="facsimileTelephoneNumberCheckBox" runat="server" Text="Fax" />
				<asp:CheckBox ID="companyCheckBox" runat="server" Text="Company" />
				<asp:CheckBox ID="departmentCheckBox" runat="server" Text="Department" /><br />
				<asp:CheckBox ID="streetAddressCheckBox" runat="server" Text="Street" />
				<asp:CheckBox ID="cityCheckBox" runat="server" Text="City" />
				<asp:CheckBox ID="stCheckBox" runat="server" Text="State" />
				<asp:CheckBox ID="titleCheckBox" runat="server" Text="Title" />
				<asp:CheckBox ID="mailCheckBox" runat="server" Text="E-mail" />
				<asp:CheckBox ID="wWWHomePageCheckBox" runat="server" Text="Home page" />
				<asp:CheckBox ID="physicalDeliveryOfficeNameCheckBox" runat="server" Text="Office" /><br />
				<asp:CheckBox ID="getImagesFromLdapCheckBox" runat="server" Text="Photos from LDAP" /><br />
				<a id="save2Button" runat="server" onserverclick="saveBrowserSettings_Click"><img id="save2" runat="server" src="images/save.png" alt="" />Save</a>
			</ComponentArt:PageView>
			<ComponentArt:PageView ID="CUCMSites" runat="server">
				<ComponentArt:ClientTemplate ID="LoadingFeedbackTemplate" runat="server" />
				<ComponentArt:Grid ID="Grid1" runat="server">
					<Levels>
						<ComponentArt:GridLevel>
							<Columns>
								<ComponentArt:GridColumn DataField="clusterNumber" HeadingText="Cluster" />
								<ComponentArt:GridColumn DataField="label" HeadingText="Label" />
								<ComponentArt:GridColumn DataField="address" HeadingText="Address" />
								<ComponentArt:GridColumn DataField="cucmVersion" HeadingText="Version" />
								<ComponentArt:GridColumn DataField="siteCode" HeadingText="Site Code" />
								<ComponentArt:GridColumn DataField="location" HeadingText="Location" />
								<ComponentArt:GridColumn DataField="prefix" HeadingText="Prefix" />
							</Columns>
						</ComponentArt:GridLevel>
					</Levels>
				</ComponentArt:Grid>
			</ComponentArt:PageView>
			<ComponentArt:PageView ID="LDAPSources" runat="server">
				<ComponentArt:ClientTemplate ID="ClientTemplate2" runat="server" />
				<ComponentArt:Grid ID="Grid2" runat="server">
					<Levels>
						<ComponentArt:GridLevel>
							<Columns>
								<ComponentArt:GridColumn DataField="dataSourceLabel" HeadingText="Label" />
								<ComponentArt:GridColumn DataField="dataSourceName" HeadingText="Name" />
								<ComponentArt:GridColumn DataField="dataSourceType" HeadingText="Type" />
								<ComponentArt:GridColumn DataField="serverIpAddress" HeadingText="Server" />
								<ComponentArt:GridColumn DataField="serverIpPort" HeadingText="Port" />
								<ComponentArt:GridColumn DataField="userCount" HeadingText="Users" />
							</Columns>
						</ComponentArt:GridLevel>
					</Levels>
				</ComponentArt:Grid>
			</ComponentArt:PageView>
			<ComponentArt:PageView ID="Password" runat="server">
				Administrator password (<asp:HyperLink ID="loginUrl" runat="server" NavigateUrl="~/Login.aspx" Text="sign-in page" />)<br />
				New password <asp:TextBox ID="newPassword" runat="server" TextMode="Password" />
				Again <asp:TextBox ID="newPassword2" runat="server" TextMode="Password" />
				<a id="updateTextButton" runat="server" onserverclick="changePasswordClick"><img id="updateText" runat="server" src="images/save.png" alt="" />Change</a>
			</ComponentArt:PageView>
			<ComponentArt:PageView ID="Email" runat="server">
				SMTP server <asp:TextBox ID="smtpServerTextBox" runat="server" />
				From address <asp:TextBox ID="fromAddressTextBox" runat="server" />
				<a id="applyChangesButton" runat="server" onserverclick="saveEmailClick"><img id="applyChanges" runat="server" src="images/save.png" alt="" />Apply</a>
			</ComponentArt:PageView>
			<ComponentArt:PageView ID="Logging" runat="server">
				<uc:TracingLevel ID="serviceLogLevel" runat="server" />
			</ComponentArt:PageView>
		</ComponentArt:MultiPage>
		<ajaxToolkit:UpdatePanelAnimationExtender ID="upae" runat="server" TargetControlID="UpdatePanelBroadcaster" />
	</ContentTemplate></asp:UpdatePanel>
</asp:Content>
