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
</DeviceDescription>
