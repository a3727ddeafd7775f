/*
 * Declares the enums and the internal IIPPhoneCommand interface of this namespace. Members without
 * explicit values are numbered from 0 in declaration order.
 */
using System;
using System.Security;				// SecureString
using System.Net.Sockets;
using System.Xml;
using System.Xml.Serialization;		// XmlSerializer
using AVVID.EndpointControl;
using AVVID.XML;

namespace AVVID.XML
{
	public enum IPPhoneURLType
	{
		exit,
		back,
		next,
		select,
		clear,
		prev,
		submit,
	};
	/// <summary>
	/// Flags to take a input
	/// </summary>
	public enum InputFlags
	{
		A,
		T,
		N,
		E,
		U,
		L,
		P
	};

	public enum ColorType
	{
		GrayScale,
		Color
	};
	
	public enum IPPhoneClientType
	{
		Cisco,
		Shoretel,
		Avaya,
		MeldaLor,
		Atlas,
		Algo,
		IpDeviceApi,
	}
	
	internal interface IIPPhoneCommand
	{
		string toXML();
		void AddItem( string name, string url );
	}
	
	/// <summary>
	/// Values are explicit, so reordering members keeps their numbers: ImageUpperRight stays 0 and
	/// AutoConf stays 8.
	/// </summary>
	public enum ImageTemplate
	{
		ImageUpperRight = 0,
		ImageLeft = 1,
		ImageOnly = 2,
		Watermark = 3,
		TextOnly = 4,		
        ImageUpperLeft = 5,
        AmberAlert = 6,
        WeatherAlert = 7,
		AutoConf = 8,
	};
}
