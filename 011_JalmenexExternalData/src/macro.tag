<?xml version="1.0" encoding="utf-8"?>
<DeviceDescription>
  <Name>macro</Name>
  <Dev>macro</Dev>
  <DefaultSystem />
  <Architecture>
    <StorageDescriptions>
      <StorageDescription><StorageType>Ram</StorageType><Size>-1</Size></StorageDescription>
    </StorageDescriptions>
  </Architecture>
  <listElements>
    <ItemElements><TypeFB>Clock</TypeFB><Title>CLOCK</Title><NameType>ElementClock</NameType><NameGroup>FunctionBlock</NameGroup></ItemElements>
    <ItemElements><TypeFB>ClockWeek</TypeFB><Title>CLOCKWEEK</Title><NameType>ElementClockWeek</NameType><NameGroup>FunctionBlock</NameGroup></ItemElements>
    <ItemElements><TypeFB>Pid</TypeFB><Title>PID</Title><NameType>PidElement</NameType><NameGroup>FunctionBlock</NameGroup></ItemElements>
    <ItemElements><TypeFB>NotEqual</TypeFB><Title>NE</Title><NameType>ElementCompare</NameType><NameGroup>Function</NameGroup></ItemElements>
  </listElements>
</DeviceDescription>
